/*
 * Keeps a list of logical destruction records read from a CMsb tree and, when a record's code is
 * triggered, applies it to the live world and then drops it. Init turns each indexed child into a
 * TDestrozoLogico. Scenario names, sector positions, facade ids, door tokens and zone names are
 * resolved against Globals.g_pMundo at load time, so the world must already be loaded.
 * ActivaDestrozo finds the first matching record and runs DestrozaBichos, DestrozaAutotransfers,
 * DestrozaFachadas, DestrozaSectores and ActivaPuertas in that order. Serialise stores the ok flag
 * and the records still pending, so a record that has already been triggered stays gone after a
 * load.
 */
using UnityEngine;

public class CGestorDestrozosLogicos : ISavRWSerialise
{
	// Miembros.
	private bool m_bOk;

    /// <summary>
    /// Reusable iterators, one per element type, shared by every method. Each loop calls Set,
    /// advances the iterator and calls End. That is why DestrozaBichos uses a different iterator
    /// field for each loop it nests inside another.
    /// </summary>
    private CLinkedListPtrIterator<TDestrozoLogico> m_TDestrozoLogico_Iter = new CLinkedListPtrIterator<TDestrozoLogico>();
	private CLinkedListPtrPlusIterator_ReadOnly<CBicho> m_CBicho_Plus_Iter = new CLinkedListPtrPlusIterator_ReadOnly<CBicho>();
	private CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();
    private CLinkedListPtrIterator<CFachada> m_CFachada_Iter = new CLinkedListPtrIterator<CFachada>();
    private CLinkedListPtrIterator<TSector> m_TSector_Iter = new CLinkedListPtrIterator<TSector>();
    private CLinkedListPtrIterator<CAutoTransfers.TATInfo> m_CAutoTransfers_TATInfo_Iter = new CLinkedListPtrIterator<CAutoTransfers.TATInfo>();

    /// <summary>
    /// Records not yet triggered. ActivaDestrozo removes a record as soon as it has been applied,
    /// so a loaded record takes effect at most once until Init or a load rebuilds the list.
    /// </summary>
    private CLinkedListPtr<TDestrozoLogico> m_ListaDestrozos = new CLinkedListPtr<TDestrozoLogico>();
    public CGestorDestrozosLogicos()
    {
        m_bOk = false;
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    /// <summary>
    /// Rebuilds the list from the indexed children of pMsb. End runs first, so a second Init frees
    /// the previous records instead of appending to them. Null children are skipped, and so are
    /// children whose FLI string is not exactly four characters. Any other child is kept, even if
    /// none of its sub-lists resolve. The method returns 0 and sets the ok flag even when there are
    /// zero children.
    /// </summary>
    public int Init(CMsb pMsb)
    {
        End();
        BorraVars();

        for (int i = 0; i < pMsb.GetNumIndexed(); i++)
        {
            CMsb pMsbDestrozo = pMsb.GetByIndex(i);
            if (pMsbDestrozo != null)
            {
                bool bOk = true;
                TDestrozoLogico pDestrozoLogico = new TDestrozoLogico();

                // Extraemos el FLI.
                string pStrFli = pMsbDestrozo.FindKeyedStr("FLI", "");
                // A missing FLI key yields the "" default, whose length is 0, so that record is
                // discarded. Only a four-character string is passed to Base.Str2Fli.
                if (pStrFli.Length == 4)
                {
                    pDestrozoLogico.uFliDestrozo = Base.Str2Fli(pStrFli);
                }
                else
                {
                    bOk = false;
                }

                if (bOk)
                {
                    // Every sub-list is optional, and a missing key leaves that part of the record
                    // empty. Without LISTA_ESCENARIOS, nEscenarios stays 0, and every scenario
                    // loop in the Destroza methods then runs zero times.
                    CMsb pMsbEscenarios = pMsbDestrozo.FindKey("LISTA_ESCENARIOS");
                    if (pMsbEscenarios != null)
                        CargaListaEscenarios(pMsbEscenarios, pDestrozoLogico);

                    CMsb pMsbSectores = pMsbDestrozo.FindKey("LISTA_SECTORES");
                    if (pMsbSectores != null)
                        CargaListaSectores(pMsbSectores, pDestrozoLogico);

                    CMsb pMsbFachadas = pMsbDestrozo.FindKey("LISTA_FACHADAS");
                    if (pMsbFachadas != null)
                        CargaListaFachadas(pMsbFachadas, pDestrozoLogico);
                    
                    CMsb pMsbPuertas = pMsbDestrozo.FindKey("LISTA_PUERTAS_ACTIVABLES");
                    if (pMsbPuertas != null)
                        CargaListaPuertas(pMsbPuertas, pDestrozoLogico);

                    // Zone sectors need both keys to be non-empty and the scenario name to resolve
                    // to an id other than -1; otherwise the zone is ignored. The sectors found are
                    // added to the same ListaSectores as the LISTA_SECTORES entries.
                    string pZonaSectores = pMsbDestrozo.FindKeyedStr("ZONA_SECTORES", "");
                    string pEscenarioZonaSectores = pMsbDestrozo.FindKeyedStr("ESCENARIO_ZONA_SECTORES", "");
                    if ((pZonaSectores.Length > 0) && (pEscenarioZonaSectores.Length > 0))
                    {
                        int idEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(pEscenarioZonaSectores);
                        if (idEscenario != -1)
                            CargaListaSectoresZona(pZonaSectores, idEscenario, pDestrozoLogico);
                    }

                    // Insertamos el destrozo dentro de la lista.
                    m_ListaDestrozos.Inserta(pDestrozoLogico);
                }
                else
                {
                    pDestrozoLogico = null;
                }
            }
        }

        // This is reached even when every child was rejected, so IsOk only says that Init ran, not
        // that any record was loaded.
        m_bOk = true;
        return 0;
    }

    /// <summary>
    /// Frees the list and clears the flag only when the manager is ok, so calling End twice, or
    /// before Init, does nothing.
    /// </summary>
    public void End()
    {
        if (IsOk())
        {
            LiberaVars();
            // End End End.
            m_bOk = false;
        }
    }

    // Miembros.
    public void ActivaDestrozo(uint uFliDestrozo)
    {
        // Applies only the first record whose code equals uFliDestrozo, removes it and stops. A
        // second record with the same code stays in the list and fires on the next call with that
        // code. An unknown code changes nothing in the world.
        bool bDestrozoActivado = false;

        m_TDestrozoLogico_Iter.Set(m_ListaDestrozos, true);
        while (!m_TDestrozoLogico_Iter.IsAtEnd)
        {
            TDestrozoLogico pDestrozo = (TDestrozoLogico)m_TDestrozoLogico_Iter;
            if (pDestrozo.uFliDestrozo == uFliDestrozo)
            {
                // DestrozaBichos and DestrozaAutotransfers scan the world's own lists. The last
                // three calls only change the facades, sectors and doors stored in this record.
                DestrozaBichos(pDestrozo);
                DestrozaAutotransfers(pDestrozo);
                DestrozaFachadas(pDestrozo);
                DestrozaSectores(pDestrozo);
                ActivaPuertas(pDestrozo);

                bDestrozoActivado = true;
                pDestrozo = null;
                // Sacamos el destrozo de la lista de destrozos.
                m_TDestrozoLogico_Iter.BorraAct();
                break;
            }
            m_TDestrozoLogico_Iter++;
        }
        m_TDestrozoLogico_Iter.End();
        if (!bDestrozoActivado)
        {
            Base.Fli2Str(uFliDestrozo);
        }
    }

    private void BorraVars()
    {
    }

    /// <summary>
    /// Re-initialises the record list, dropping every stored record. End calls this, and Serialise
    /// calls it before reading a save.
    /// </summary>
    private void LiberaVars()
    {
        m_ListaDestrozos.Init();
    }

    /// <summary>
    /// Fills aEscenarios with one scenario id per indexed child, in child order. A null child
    /// leaves -1 in its slot. The other slots get whatever id the world returns for the name, and
    /// the other loaders in this class treat an id of -1 as unresolved. With no children,
    /// aEscenarios stays null and nEscenarios stays 0.
    /// </summary>
    private void CargaListaEscenarios(CMsb pMsb, TDestrozoLogico pDestrozo)
    {
        if (pMsb.GetNumIndexed() > 0)
        {
            pDestrozo.nEscenarios = (uint)pMsb.GetNumIndexed();
            pDestrozo.aEscenarios = new int[pDestrozo.nEscenarios];
            for (uint i = 0; i < pDestrozo.nEscenarios; i++)
            {
                pDestrozo.aEscenarios[i] = -1;
                CMsb pMsbEscenario = pMsb.GetByIndex((int)i);
                if (pMsbEscenario != null)
                {
                    pDestrozo.aEscenarios[i] = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(pMsbEscenario.GetStr());
                }
            }
        }
    }

    /// <summary>
    /// Each child gives an XYZ position and an ESC scenario name. The sector that contains that
    /// point in the scenario's sector map is added to ListaSectores. If FindKeyedVector3 does not
    /// set pPos, the position stays default(TVector3). Children whose scenario id is -1, or whose
    /// point lies in no sector, are skipped.
    /// </summary>
    private void CargaListaSectores(CMsb pMsb, TDestrozoLogico pDestrozo)
    {
        for (int i = 0; i < pMsb.GetNumIndexed(); i++)
        {
            CMsb pMsbSector = pMsb.GetByIndex(i);
            if (pMsbSector != null)
            {
                TVector3 pPos;
                pPos = default(TVector3);
                pMsbSector.FindKeyedVector3("XYZ", ref pPos);

                string pEscStr = pMsbSector.FindKeyedStr("ESC", "");
                int idEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(pEscStr);
                if (idEscenario != -1)
                {
                    TSector pSector = Globals.g_pMundo.GetMapaSectoresById(idEscenario).FindSector3D(pPos);
                    if (pSector != null)
                    {
                        pDestrozo.ListaSectores.Inserta(pSector);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each child is an integer facade id looked up with FindFachadaPorIdNoConst, and ids with no
    /// facade are dropped. The world's own facade objects are stored, and DestrozaFachadas later
    /// changes them in place.
    /// </summary>
    private void CargaListaFachadas(CMsb pMsb, TDestrozoLogico pDestrozo)
    {
        for (int i = 0; i < pMsb.GetNumIndexed(); i++)
        {
            CMsb pMsbFachada = pMsb.GetByIndex(i);
            if (pMsbFachada != null)
            {
                CFachada pFachada = Globals.g_pMundo.FindFachadaPorIdNoConst((uint)pMsbFachada.GetInt());
                if (pFachada != null)
                {
                    pDestrozo.ListaFachadas.Inserta(pFachada);
                }
            }
        }
    }

    /// <summary>
    /// Each child is a string token resolved to a CBicho by GetBichoPorToken, and unresolved tokens
    /// are dropped. These doors are later reactivated by ActivaPuertas, not destroyed.
    /// </summary>
    private void CargaListaPuertas(CMsb pMsb, TDestrozoLogico pDestrozo)
    {
        for (int i = 0; i < pMsb.GetNumIndexed(); i++)
        {
            CMsb pMsbPuerta = pMsb.GetByIndex(i);
            if (pMsbPuerta != null)
            {
                CBicho pPuerta = Globals.g_pMundo.GetBichoPorToken(pMsbPuerta.GetStr(), true);
                if (pPuerta != null)
                {
                    pDestrozo.ListaPuertasActivables.Inserta(pPuerta);
                }
            }
        }
    }

    /// <summary>
    /// Adds every sector of the scenario's map that lies in the named zone, covering both the
    /// normal sectors and the overlapping ones. Nothing is added if the map is null or if
    /// GetIndiceZona gives -1. The null test comes first, so GetIndiceZona is never called on a
    /// null map.
    /// </summary>
    private void CargaListaSectoresZona(string pZona, int iEscenario, TDestrozoLogico pDestrozo)
    {
        CMapa pMapa = Globals.g_pMundo.GetMapaSectoresById(iEscenario);
        int iZona = pMapa != null ? pMapa.GetIndiceZona(pZona) : -1;
        if ((pMapa != null) && (iZona != -1))
        {
            // Recorremos los sectores del mapa y comprobamos si pertencen a la zona indicada.
            for (uint i = 0; i < pMapa.GetNumSectores(); i++)
            {
                TSector pSector = pMapa.GetSector(i);
                if (pSector.GetEstaEnZona((uint)iZona))
                {
                    pDestrozo.ListaSectores.Inserta(pSector);
                }
            }

            // Recorremos los sectores superpuestos del mapa y comprobamos si pertencen a la zona indicada.
            for (uint i = 0; i < pMapa.GetNumSuperpuestos(); i++)
            {
                TSector pSector = pMapa.GetSectorSuperpuesto(i);
                if (pSector.GetEstaEnZona((uint)iZona))
                {
                    pDestrozo.ListaSectores.Inserta(pSector);
                }
            }
        }
    }

		/// <summary>
		/// Works in three passes. The first pass walks the world's CBicho list and collects
		/// windows, doors, ladders and hooks tied to the record's scenarios or sectors. The second
		/// pass walks the list again and sends a kill impact to every CBicho that is in those
		/// scenarios, sectors or facades, or that is linked to a collected object. The third pass
		/// disables the collected objects and takes them out of lists 128 and 256. Collecting
		/// everything first lets the second pass match against the full set, whatever order the
		/// world list has.
		/// </summary>
		private void DestrozaBichos(TDestrozoLogico pDestrozo)
	{
		// Local lists created on each call, so the objects collected here are only kept for the
		// duration of the call.
		CLinkedListPtr<CBicho> ListaEscalasAEliminar = new CLinkedListPtr<CBicho >();
		CLinkedListPtr<CBicho> ListaGancASaltarEliminar = new CLinkedListPtr<CBicho >();
		CLinkedListPtr<CBicho> ListaPuertasAEliminar = new CLinkedListPtr<CBicho >();
		CLinkedListPtr<CBicho> ListaVentanasAEliminar = new CLinkedListPtr<CBicho >();

		m_CBicho_Plus_Iter.Set(Globals.g_pMundo.GetListaBichos(), true );

		// First pass: this loop only decides which of the four lists a CBicho belongs to. Each
		// continue jumps to the for header, which still advances the iterator.
		for( ; !m_CBicho_Plus_Iter.IsAtEnd; m_CBicho_Plus_Iter++ )
		{
			bool bOk = false;
			CBicho pBicho = (CBicho)m_CBicho_Plus_Iter;

			if( pBicho == null )
            {
				continue;
			}
			TipoBicho eTipobicho = pBicho.GetTipoBicho();
			switch( eTipobicho )
			{
			case TipoBicho.TPB_VENTANA:
                {
                    TInfoVentana pInfoVentana = (TInfoVentana)pBicho.GetInfoEspecial();
                    // A window matches if the window itself, or its GetHermano partner, is in any
                    // listed scenario. Because bOk is part of the loop condition, the loop stops
                    // at the first match. With nEscenarios 0 no window is ever collected, since
                    // sectors and facades are not checked for windows.
                    for (uint jEsc = 0; ((jEsc < pDestrozo.nEscenarios) && !bOk); jEsc++)
                    {
                        int iEscenario = pDestrozo.aEscenarios[jEsc];
                        bOk = ((pBicho.m_nEscenario == iEscenario) ||
                               ((pInfoVentana != null) &&
                                (pInfoVentana.GetHermano() != null) &&
                                (pInfoVentana.GetHermano().m_nEscenario == iEscenario)
                               )
                              );
                    }

                    if (!bOk)
                    {
                        continue;
                    }

                    // Lo anadimos a la lista de ventanas a eliminar.
                    ListaVentanasAEliminar.Inserta(pBicho);

                    continue;
                }
			case TipoBicho.TPB_PUERTA:
                {
                    // Doors use the same rule as windows: the door, or its GetHermano partner,
                    // must be in a listed scenario.
                    TInfoPuerta pInfoPuerta = (TInfoPuerta)pBicho.GetInfoEspecial();
                    for (uint jEsc = 0; ((jEsc < pDestrozo.nEscenarios) && !bOk); jEsc++)
                    {
                        int iEscenario = pDestrozo.aEscenarios[jEsc];
                        bOk = ((pBicho.m_nEscenario == iEscenario) ||
                               ((pInfoPuerta != null) &&
                                (pInfoPuerta.GetHermano() != null) &&
                                (pInfoPuerta.GetHermano().m_nEscenario == iEscenario)
                               )
                              );
                    }

                    if (!bOk)
                    {
                        continue;
                    }

                    // Lo anadimos a la lista de puertas a eliminar.
                    ListaPuertasAEliminar.Inserta(pBicho);

                    continue;
                }
            case TipoBicho.TPB_ESCALA:
			case TipoBicho.TPB_ESCALA_ENROLLABLE:
			case TipoBicho.TPB_ESCALA_SABANA:
                {
                    // Ladders held inside a container CBicho are skipped. A ladder matches when
                    // any of its connection sectors is in a listed scenario. These sectors are the
                    // top and bottom ones, plus the other-scenario sectors for going down, going
                    // up, and going up through a window. Each other-scenario sector is only read
                    // when the matching BajaAOtroEscenario, SubeAOtroEscenario or
                    // SubeAOtroEscenarioPorVentana test is true.
                    if (pBicho.GetBichoContenedorEnElQueEsta() != null)
                    {
                        continue;
                    }
                    TInfoEscala pInfoEscala = (TInfoEscala)pBicho.GetInfoEspecial();

                    for (uint jEsc = 0; ((jEsc < pDestrozo.nEscenarios) && !bOk); jEsc++)
                    {
                        int idEsc = pDestrozo.aEscenarios[jEsc];

                        bOk = (
                               ((pInfoEscala.GetSectorAlto() != null) && (pInfoEscala.GetSectorAlto().GetIndiceEscenario() == idEsc)) ||
                               ((pInfoEscala.GetSectorBajo(true) != null) && (pInfoEscala.GetSectorBajo(true).GetIndiceEscenario() == idEsc)) ||
                               ((pInfoEscala.BajaAOtroEscenario()) && (pInfoEscala.GetSectorBajadaOtroEscenario().GetIndiceEscenario() == idEsc)) ||
                               ((pInfoEscala.SubeAOtroEscenario()) && (pInfoEscala.GetSectorSubidaOtroEscenario().GetIndiceEscenario() == idEsc)) ||
                               ((pInfoEscala.SubeAOtroEscenarioPorVentana()) && (pInfoEscala.GetSectorSubidaVentanaOtroEscenario().GetIndiceEscenario() == idEsc))
                              );
                    }

                    // If no scenario matched, the same connection sectors are compared by
                    // reference with each sector in ListaSectores. The loop stops at the first
                    // hit.
                    m_TSector_Iter.Set(pDestrozo.ListaSectores, true);
                    while (!m_TSector_Iter.IsAtEnd && !bOk)
                    {
                        TSector pSector = (TSector)m_TSector_Iter;

                        bOk = ((pInfoEscala.GetSectorAlto() == pSector) ||
                               (pInfoEscala.GetSectorBajo(true) == pSector) ||
                               ((pInfoEscala.BajaAOtroEscenario()) && (pInfoEscala.GetSectorBajadaOtroEscenario() == pSector)) ||
                               ((pInfoEscala.SubeAOtroEscenario()) && (pInfoEscala.GetSectorSubidaOtroEscenario() == pSector)) ||
                               ((pInfoEscala.SubeAOtroEscenarioPorVentana()) && (pInfoEscala.GetSectorSubidaVentanaOtroEscenario() == pSector))
                              );
                        m_TSector_Iter++;
                    }
                    m_TSector_Iter.End();

                    if (!bOk)
                    {
                        continue;
                    }

                    // Lo anadimos a la lista de escala a eliminar.
                    ListaEscalasAEliminar.Inserta(pBicho);

                    continue;
                }
			case TipoBicho.TPB_GANCHO:
                {
                    // Hooks follow the ladder rule but check only the top and bottom sectors.
                    // Hooks held inside a container are skipped in the same way.
                    if (pBicho.GetBichoContenedorEnElQueEsta() != null)
                    {
                        continue;
                    }


                    TInfoGancho pInfoGancho = (TInfoGancho)pBicho.GetInfoEspecial();

                    for (uint jEsc = 0; ((jEsc < pDestrozo.nEscenarios) && !bOk); jEsc++)
                    {
                        int idEsc = pDestrozo.aEscenarios[jEsc];

                        bOk = (((pInfoGancho.GetSectorAlto() != null) && (pInfoGancho.GetSectorAlto().GetIndiceEscenario() == idEsc)) ||
                               ((pInfoGancho.GetSectorBajo() != null) && (pInfoGancho.GetSectorBajo().GetIndiceEscenario() == idEsc))
                              );
                    }

                    m_TSector_Iter.Set(pDestrozo.ListaSectores, true);
                    while (!m_TSector_Iter.IsAtEnd && !bOk)
                    {
                        TSector pSector = (TSector)m_TSector_Iter;

                        bOk = ((pInfoGancho.GetSectorAlto() == pSector) ||
                               (pInfoGancho.GetSectorBajo() == pSector)
                              );
                        m_TSector_Iter++;
                    }
                    m_TSector_Iter.End();

                    if (!bOk)
                    {
                        continue;
                    }

                    // Lo anadimos a la lista de ganchos a saltar.
                    ListaGancASaltarEliminar.Inserta(pBicho);

                    continue;
                }
			default: break;
			}
		}
		m_CBicho_Plus_Iter.End();

		// Recorremos TODOS los Bichos para poder deducir los que tenemos que eliminar.
		m_CBicho_Plus_Iter.Set(Globals.g_pMundo.GetListaBichos(), true);
		while( !m_CBicho_Plus_Iter.IsAtEnd )
        {
			bool bOk = false;
			CBicho pBicho = (CBicho)m_CBicho_Plus_Iter;
			if( pBicho != null )
            {
                // Estamos en alguno de los escenarios que estamos destrozando?
                for (uint jEsc = 0; ((jEsc < pDestrozo.nEscenarios) && !bOk); jEsc++)
                {
                    int iEscenario = pDestrozo.aEscenarios[jEsc];
                    bOk = (pBicho.m_nEscenario == iEscenario);
                }

                m_TSector_Iter.Set(pDestrozo.ListaSectores, true);
                while (!m_TSector_Iter.IsAtEnd && !bOk)
                {
                    TSector pSector = (TSector)m_TSector_Iter;
                    bOk = (pBicho.GetSector() == pSector);
                    m_TSector_Iter++;
                }
                m_TSector_Iter.End();

                m_CFachada_Iter.Set(pDestrozo.ListaFachadas, true);
                while (!m_CFachada_Iter.IsAtEnd && !bOk)
                {
                    CFachada pFachada = (CFachada)m_CFachada_Iter;
                    bOk = (pBicho.GetFachadaEnLaQueEsta() == pFachada);
                    m_CFachada_Iter++;
                }
                m_CFachada_Iter.End();

                m_CBicho_Iter.Set(ListaVentanasAEliminar, true);
                while (!m_CBicho_Iter.IsAtEnd && !bOk)
                {
                    CBicho pBichoComp = (CBicho)m_CBicho_Iter;
                    bOk = (pBicho.GetBichoVentanaAsomado() == pBichoComp);
                    m_CBicho_Iter++;
                }
                m_CBicho_Iter.End();

                m_CBicho_Iter.Set(ListaPuertasAEliminar, true);
                while (!m_CBicho_Iter.IsAtEnd && !bOk)
                {
                    CBicho pBichoComp = (CBicho)m_CBicho_Iter;
                    bOk = (pBicho.GetBichoPuertaAsomado() == pBichoComp);
                    m_CBicho_Iter++;
                }
                m_CBicho_Iter.End();

                m_CBicho_Iter.Set(ListaEscalasAEliminar, true);
                while (!m_CBicho_Iter.IsAtEnd && !bOk)
                {
                    CBicho pBichoComp = (CBicho)m_CBicho_Iter;
                    bOk = ((pBicho.GetMotor() != null) && (pBicho.GetMotor().GetTipoMotor() == 0) && (pBicho.GetMotor().GetEscala() == pBichoComp));
                    m_CBicho_Iter++;
                }
                m_CBicho_Iter.End();

                m_CBicho_Iter.Set(ListaGancASaltarEliminar, true);
                while (!m_CBicho_Iter.IsAtEnd && !bOk)
                {
                    CBicho pBichoComp = (CBicho)m_CBicho_Iter;
                    bOk = ((pBicho.GetMotor() != null) && (pBicho.GetMotor().GetTipoMotor() == 0) && (pBicho.GetMotor().GetGarfio() == pBichoComp));
                    m_CBicho_Iter++;
                }
                m_CBicho_Iter.End();

                // Eliminamos el bicho.
    			if( bOk )
                {
    				MataBicho( pBicho );
    			}
            }
            // Unlike the first pass, this is a while loop, so the iterator is advanced here for
            // both null and non-null entries.
            m_CBicho_Plus_Iter++;
		}
		m_CBicho_Plus_Iter.End();
		
		// Y finalmente eliminamos la informcación físico colisionable de todos los bichos marcados.
		m_CBicho_Iter.Set(ListaVentanasAEliminar, true);
		while( !m_CBicho_Iter.IsAtEnd )
        {
			CBicho pBicho = (CBicho)m_CBicho_Iter;
			TInfoVentana pInfoVentana = (TInfoVentana)pBicho.GetInfoEspecial();

			// A window is blocked only if it is not already blocked. It is then taken out of lists
			// 128 and 256. Each flag is tested on its own, so a window that is in both lists is
			// removed from both.
			if( ( pInfoVentana != null ) && !pInfoVentana.EstaBloqueado() )
            {
				pInfoVentana.TeEstoyBloqueando();
			}
			if( ( pBicho.GetEstadoListas().GetFlags() & 128u ) != 0 )
            {
				Globals.g_pMundo.SacaBichoDeListas(pBicho, 128u, true);
			}
			if( ( pBicho.GetEstadoListas().GetFlags() & 256u ) != 0 )
            {
				Globals.g_pMundo.SacaBichoDeListas(pBicho, 256u, true);
			}
			m_CBicho_Iter++;
		}
		m_CBicho_Iter.End();


		m_CBicho_Iter.Set(ListaPuertasAEliminar, true);
		while( !m_CBicho_Iter.IsAtEnd )
        {
			CBicho pBicho = (CBicho)m_CBicho_Iter;
			TInfoPuerta pInfoPuerta = (TInfoPuerta)pBicho.GetInfoEspecial();

			// Doors get the same treatment, disabled with TeInutilizo when they are not already
			// disabled. ActivaPuertas runs afterwards and reactivates any listed door that is
			// disabled at that point, which can include doors disabled here.
			if( ( pInfoPuerta != null ) && !pInfoPuerta.EstaInutilizada() )
            {
				pInfoPuerta.TeInutilizo();
			}
			if( ( pBicho.GetEstadoListas().GetFlags() & 128u ) != 0 )
            {
				Globals.g_pMundo.SacaBichoDeListas(pBicho, 128u, true);
			}
			if( ( pBicho.GetEstadoListas().GetFlags() & 256u ) != 0 )
            {
				Globals.g_pMundo.SacaBichoDeListas(pBicho, 256u, true);
			}
			m_CBicho_Iter++;
		}
		m_CBicho_Iter.End();

		
		m_CBicho_Iter.Set(ListaEscalasAEliminar, true);
		while( !m_CBicho_Iter.IsAtEnd )
        {
			CBicho pBicho = (CBicho)m_CBicho_Iter;
			// Each ladder is deactivated in the world and passed to SentenciaBicho before it is
			// removed from the lists. Hooks below follow the same steps, using DesactivaGancho.
			Globals.g_pMundo.DesactivaEscala(pBicho);
			Globals.g_pMundo.SentenciaBicho(pBicho);
			if( ( pBicho.GetEstadoListas().GetFlags() & 128u ) != 0 )
            {
				Globals.g_pMundo.SacaBichoDeListas(pBicho, 128u, true);
			}
			if( ( pBicho.GetEstadoListas().GetFlags() & 256u ) != 0 )
            {
				Globals.g_pMundo.SacaBichoDeListas(pBicho, 256u, true);
			}
			m_CBicho_Iter++;
		}
		m_CBicho_Iter.End();


		m_CBicho_Iter.Set(ListaGancASaltarEliminar, true);
		while( !m_CBicho_Iter.IsAtEnd )
        {
			CBicho pBicho = (CBicho)m_CBicho_Iter;
			Globals.g_pMundo.DesactivaGancho(pBicho);
			Globals.g_pMundo.SentenciaBicho(pBicho);
			if( ( pBicho.GetEstadoListas().GetFlags() & 128u ) != 0 )
            {
				Globals.g_pMundo.SacaBichoDeListas(pBicho, 128u, true);
			}
			if( ( pBicho.GetEstadoListas().GetFlags() & 256u ) != 0 )
            {
				Globals.g_pMundo.SacaBichoDeListas(pBicho, 256u, true);
			}
			m_CBicho_Iter++;
		}
		m_CBicho_Iter.End();
	}

    /// <summary>
    /// Removes from the world's auto-transfer list every entry whose destination sector belongs to
    /// any listed scenario. Before removal, it clears flag 1 &lt;&lt; 23 on the entry's origin
    /// sector if the entry serves pedestrians, and 1 &lt;&lt; 24 if it serves vehicles; both are
    /// cleared when both apply.
    /// </summary>
    private void DestrozaAutotransfers(TDestrozoLogico pDestrozo)
    {
        // Itera sobre la lista de auto-tranfers.
        m_CAutoTransfers_TATInfo_Iter.Set(Globals.g_pMundo.GetListaAutoTransfers(), true);
        while (!m_CAutoTransfers_TATInfo_Iter.IsAtEnd)
        {
            bool bOk = false;

            CAutoTransfers.TATInfo pAutoTransfer = (CAutoTransfers.TATInfo)m_CAutoTransfers_TATInfo_Iter;
            if (pAutoTransfer != null)
            {
                // Eliminamos los auto-transfers que salten a un sector del escenario que estamos destrozando.
                for (uint iEsc = 0; iEsc < pDestrozo.nEscenarios; iEsc++)
                {
                    if (pAutoTransfer.GetSectorDestino().GetIndiceEscenario() == pDestrozo.aEscenarios[iEsc])
                    {
                        CCambiaSectores pCambiaSectores = Globals.g_pMundo.GetCambiaSectores();

                        if (pAutoTransfer.AutoTransferPeatones())
                        {
                            pCambiaSectores.DesactivaFlags(pAutoTransfer.GetSectorOrigen(), 1 << 23);
                        }
                        if (pAutoTransfer.AutoTransferVehiculos())
                        {
                            pCambiaSectores.DesactivaFlags(pAutoTransfer.GetSectorOrigen(), 1 << 24);
                        }

                        // Eliminamos el AutoTransfers que salta a este sector de la lista, pues ya no lo necesitamos.
                        m_CAutoTransfers_TATInfo_Iter.BorraAct();
                        pAutoTransfer = null;

                        bOk = true;

                        break;
                    }
                }
            }

            if (!bOk)
            {
                m_CAutoTransfers_TATInfo_Iter++;
            }
        }
        m_CAutoTransfers_TATInfo_Iter.End();
    }

    /// <summary>
    /// Marks every facade in the record as not transitable, skipping null entries. The facades stay
    /// in the record's list.
    /// </summary>
    private void DestrozaFachadas(TDestrozoLogico pDestrozo)
    {
        m_CFachada_Iter.Set(pDestrozo.ListaFachadas, true);
        while (!m_CFachada_Iter.IsAtEnd)
        {
            CFachada pFachada = (CFachada)m_CFachada_Iter;
            if (pFachada != null)
            {
                // Hacemos que la fachada deje de ser travesable.
                pFachada.SetTransitable(false);
            }
            m_CFachada_Iter++;
        }
        m_CFachada_Iter.End();
    }

    /// <summary>
    /// Clears flag 0x0001 through the world's CCambiaSectores on every sector in ListaSectores.
    /// This includes the sectors that were added from the named zone.
    /// </summary>
    private void DestrozaSectores(TDestrozoLogico pDestrozo)
    {
        // Iteramos la lista de sectores que nos marca el destrozo.
        CCambiaSectores pCambiaSectores = Globals.g_pMundo.GetCambiaSectores();
        m_TSector_Iter.Set(pDestrozo.ListaSectores, true);
        while (!m_TSector_Iter.IsAtEnd)
        {
            TSector pSector = (TSector)m_TSector_Iter;
            pCambiaSectores.DesactivaFlags(pSector, 0x0001);
            m_TSector_Iter++;
        }
        m_TSector_Iter.End();
    }

    /// <summary>
    /// Calls TeActivo on each listed door whose door info exists and is currently disabled. Enabled
    /// doors, and entries without door info, are left unchanged.
    /// </summary>
    private void ActivaPuertas(TDestrozoLogico pDestrozo)
    {
        m_CBicho_Iter.Set(pDestrozo.ListaPuertasActivables, true);
        
        while (!m_CBicho_Iter.IsAtEnd)
        {
            TInfoPuerta pInfoPuerta = (TInfoPuerta)((CBicho)m_CBicho_Iter).GetInfoEspecial();
            if ((pInfoPuerta != null) && pInfoPuerta.EstaInutilizada())
            {
                pInfoPuerta.TeActivo();
            }
            m_CBicho_Iter++;
        }
        m_CBicho_Iter.End();
    }

    /// <summary>
    /// Kills by message rather than directly. It builds an IMPACTO_SALVAJE impact with no source
    /// CBicho, resets the origin position with DP_NULL, and delivers it to the target's
    /// RecibeMensaje as message 5.
    /// </summary>
    private void MataBicho(CBicho pBicho)
    {
        CImpacto pImpacto = new CImpacto();
        TMsgImpacto pMsgImpacto = new TMsgImpacto();
        pMsgImpacto.pBicho = null;
        pMsgImpacto.pImpacto = pImpacto;
        pImpacto.Set(CImpacto.TTipoImpacto.IMPACTO_SALVAJE);
        pMsgImpacto.DescPosOrigen.DP_NULL();
        pBicho.RecibeMensaje(5, pMsgImpacto);
    }

    /// <summary>
    /// Writes or reads only the records still pending; each TDestrozoLogico serialises its own
    /// fields.
    /// </summary>
    public int MiSav(ISavRW _pRW)
    {
        // Las listas enlazadas se serializan de manera directa.
        _pRW.SavSerialiseList(m_ListaDestrozos);

        return 0;
    }

    /// ISavRWSerialise::Serialise().
    public int Serialise(ISavRW _pRW)
    {
        // On a read, the current list is dropped before the flag is loaded. The flag is written
        // before the list, and the list is written only when the flag is true. This keeps the read
        // and write order identical, and a manager saved before Init loads back empty and not ok.
        if (_pRW.IsReading())
        {
            LiberaVars();
            BorraVars();
        }
        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
        {
            MiSav(_pRW);
        }
        return 0;
    }
}
