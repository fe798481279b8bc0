/*
 * Reads binary sector-world files into one CMapa per expected map and, once every expected map has
 * loaded, builds a CMundoSectores from them. Init sizes the map array and must come first; each
 * CargaMundoSectoresBin call then reads one file's zones, vertices, walls, sectors and, for
 * version 1, the spatial hash. After that it derives twin walls, jump heights, ladder and hook
 * flags. m_paSectores and m_paParedes are overwritten by each map load. GetMundoSectores and
 * CalculaFlagsCubiertos act only after the final map has loaded without error.
 */
using System;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CCargadorMundoSectores 
{
	// -------------------------------------------------------------------------
	// Constructor

	public CCargadorMundoSectores() 
	{
		m_bOk = false; 
	}

	// -------------------------------------------------------------------------
	// Metodos

	public int Init(uint uNumMapas) 
	{
		// Nos aseguramos de empezar por lo mas primario.
		End();

		// With zero maps m_bOk stays false, so Init returns 1; it returns 0 on success.
		if (uNumMapas > 0) 
		{
			m_pMundoSectores = new CMundoSectores();
			// One slot per expected map; the uNumMapa argument of CargaMundoSectoresBin picks the
			// slot.
			m_pMapas = Arrays.NewArray<CMapa>(uNumMapas);
			
			if (m_pMapas != null) 
			{
				m_uNumMapas = uNumMapas;
				m_uNumMapasCargados = 0;
				m_bCargaExitosa = false;
				
				m_paSectores = null;
				// This is only a flag that overlapping sectors exist; they live in m_paSectores
				// after the regular ones.
				m_paSuperpuestos = false;
				m_paParedes = null;

				m_bOk = true;
			}
		}
		
		if (!IsOk())
			return 1;

		return 0;
	}

	public void End() 
	{
		// After a successful load the references are kept, but m_bOk turns false, so
		// GetMundoSectores returns null once End (or a new Init) has run.
		if (IsOk()) 
		{
			// Esto libera la memoria que se alloco la carga de todos los mundosectores 
			// si es necesario, que no es el caso si carga OK.
			if (!m_bCargaExitosa) 
			{
				m_pMapas = null;
				m_pMundoSectores = null;
			}

			m_bOk = false;
		}
	}

	public bool IsOk() { return m_bOk; }
	
	public int CargaMundoSectoresBin(String pszNombre, uint uNumMapa) 
	{
		// Stays 1 when the file is empty, the header does not declare exactly one map, the slot
		// index is out of range or the slot is already loaded.
		int nRetVal = 1;
				
		if (m_pMapas != null) 
		{
			// En fichero, los mundosectores CZP00 y SBEX vienen con datos erroneos.
			// Estos flags nos sirven para saltarnos la carga de su Hash y corregir sus sectores.
			bool bSectoresTrunhaosSB = Base.strcmp(pszNombre, @"DATA\MISIONES\SB\SBEX.SEC") == 0;
			// Both corrections depend on the path string matching exactly as passed in.
			bool bSectoresTrunhaosCZ = Base.strcmp(pszNombre, @"DATA\MISIONES\CZ\CZP00.SEC") == 0;

			const int SIZE_BUFFER = 64 * 1024; // 64 KBytes
			ByteBufferParser parser = new ByteBufferParser(SIZE_BUFFER);
								parser.m_buffer.LoadFile(pszNombre);
			if (parser.m_buffer.GetSize() > 0) 
			{
				// Cargamos la cabecera del mundosectores.
				uint uVersion = 0;
				// Version 1 means a hash block follows the map data, read by CargaHash.
				uVersion = parser.ReadUint();
				// La version 1 trae el hash de sectores en el fichero.
				m_bHashEnFichero = (uVersion == 1);

				uint uMapasEnFichero = parser.ReadUint();
				if (uMapasEnFichero == 1)
				{
					// An out-of-range index or an already initialised slot is rejected and leaves
					// nRetVal at 1.
					if (uNumMapa < m_uNumMapas && !m_pMapas[uNumMapa].IsOk()) 
					{
						CMapa pMapa = m_pMapas[uNumMapa];
						pMapa.SetNombreFichero(pszNombre);
						// Cargamos el mundosectores.
						nRetVal = CargaMapaBin(parser, pMapa, bSectoresTrunhaosSB, bSectoresTrunhaosCZ);

						// Counted even when CargaMapaBin fails; that case is handled below by
						// discarding every map.
						++m_uNumMapasCargados;
					}
				}


			}

			// Only the call that loads the last expected map builds the world; with 3 maps the
			// first two calls return 0 and leave m_bCargaExitosa false.
			if (nRetVal == 0 && m_uNumMapasCargados == m_uNumMapas) 
			{
				nRetVal = m_pMundoSectores.Init(m_uNumMapas, m_pMapas);
			}

			// Any failure drops all maps loaded so far; later calls then return 1 at once, so the
			// sequence must restart with Init.
			if (nRetVal != 0) 
			{
				m_pMapas =null;
				m_pMundoSectores =null;
				m_bCargaExitosa = false;
			}
			else 
			{
				m_bCargaExitosa = (m_uNumMapasCargados == m_uNumMapas);
			}
		}
		
		return nRetVal;
	}

	public CMundoSectores GetMundoSectores() 
	{
		CMundoSectores pMundoSectores = null;
		// Null until every expected map has loaded and the world was built.
		if (IsOk() && m_bCargaExitosa) 
		{
			pMundoSectores = m_pMundoSectores;
		}

		return pMundoSectores;
	}

	public void CalculaFlagsCubiertos() 
	{
		if (IsOk() && m_bCargaExitosa) 
		{
			for (uint uNumMapa = 0; uNumMapa < m_uNumMapas; ++uNumMapa) 
			{
				CalculaFlagsCubiertoMapa(m_pMundoSectores.GetMapa(uNumMapa));
			}
		}
	}

	public void SetParedesSolidasFinalMundo(bool bParedesSolidasFinalMundo) 
	{
		m_bParedesSolidasFinalMundo = bParedesSolidasFinalMundo;
	}

	public void SetParedesSolidasGolpeables(bool bParedesSolidasGolpeables) 
	{
		m_bParedesSolidasGolpeables = bParedesSolidasGolpeables;
	}

	public void CalculaParedesConPosiblesEscalasDesplegables(TSector[] paSectores, uint anOffset, uint uNumSectores) 
	{
		uint c, uNumEscalasDesplegables = 0;

		if (uNumSectores != 0) 
		{
			for (uint i = 0; i < uNumSectores; ++i) 
			{
				// anOffset lets the same routine walk the overlapping block stored after the
				// regular sectors.
				TSector pSector = paSectores[i + anOffset];
				for (c = 0; c < pSector.GetNumParedes(); ++c) 
				{
					TPared pPared = pSector.GetParedes()[c], pGemela = pPared.GetGemela();
					// Only passable walls with a twin and a 2D length of at least 20 units
					// qualify.
					if (pPared != null && (pPared.GetFlags() & (uint)TPARED_FLAG.FLAG_ES_NOTRANSITABLE) == 0 && pGemela != null && GlobalMembers.DistVector(pPared.GetCoordFinal(), pPared.GetCoordInicial()) >= 20.0f) 
					{

						// apuntar en la pared de arriba, que hay una escalera colgada o que se le puede colgar una escalera
						if (pPared.GetZInicial() > pGemela.GetZFinal() && (pPared.pSector.EsTransitable() || (pPared.pSector.GetFlags() & (uint)TSector.TSECTOR_FLAG.FLAG_SECTOR_SUPERPUESTO) != 0)) 
						{

							if (pGemela.pSector != null && pGemela.pSector.EsTransitable()) 
							{
								// parece equivocado, pero NO lo es
								float fDistInferior01 = pPared.GetZFinal() - pGemela.GetZInicial();
								// Each difference compares heights at the same vertex, because the
								// twin runs the other way. Example: wall Z 100→110, twin Z 30→40
								// gives 110−30=80 and 100−40=60, so the minimum is 60 and the flag
								// is set over ground; over deep water 40 would already suffice.
								float fDistInferior02 = pPared.GetZInicial() - pGemela.GetZFinal();
								float fMinimaDistInferior = math.min(fDistInferior01, fDistInferior02);
								if ((pGemela.pSector.EsTerrenoAguaProfunda() && fMinimaDistInferior >= 40.0f) ||
									(!pGemela.pSector.EsTerrenoAguaProfunda() && fMinimaDistInferior >= 60.0f))
								{
									pPared.ActivaFlags((uint)TPARED_FLAG.FLAG_PARED_ESCALA_DESPLEGABLE_CUELGA);
									++uNumEscalasDesplegables;
								}
							}
						}

					}
				}
			}
		}
	}

	/// <summary>
	/// Only ever given the regular sectors, with no offset, so overlapping sectors get no hook
	/// flags.
	/// </summary>
	public void CalculaParedesConPosiblesGanchos(TSector[] paSectores, uint uNumSectores)
	{
		uint c;
		float fDistInferior01, fDistInferior02, fMinimaDistInferior;
		TVector2 v2Centro;
		v2Centro = new TVector2();

		if (uNumSectores != 0)
		{
			for (uint i = 0; i < uNumSectores; ++i)
			{
				TSector pSector = paSectores[i];
				for (c = 0; c < pSector.GetNumParedes(); ++c)
				{
					TPared pPared = pSector.GetPared(c), pGemela = pPared.GetGemela();
					fMinimaDistInferior = GlobalMembers.DistVector(pPared.GetCoordFinal(), pPared.GetCoordInicial());

					// The 2D midpoint of the wall is where both sectors' heights are sampled for
					// the comparison below.
					GlobalMembers.AddVector(ref v2Centro, pPared.GetCoordInicial(), pPared.GetCoordFinal());
					GlobalMembers.ScaleVector(ref v2Centro, v2Centro, 0.5f);
					if (pPared != null && (pPared.GetFlags() & (uint)TPARED_FLAG.FLAG_GANCHO_EVASION_HORIZONTAL) == 0 && pGemela != null && fMinimaDistInferior >= 12.0f
						 && pPared.pSector.GetAltura(v2Centro) > pGemela.pSector.GetAltura(v2Centro)
                         && (pPared.pSector.EsTransitable() || (pPared.pSector.GetFlags() & (uint)TSector.TSECTOR_FLAG.FLAG_SECTOR_SUPERPUESTO) != 0)
						 && !pPared.pSector.EsTerrenoAguaProfunda() && !pPared.pSector.EsTerrenoSubmarino()
						 && pGemela.pSector != null && pGemela.pSector.EsTransitable() && !pGemela.pSector.EsTerrenoAguaProfunda() && !pGemela.pSector.EsTerrenoSubmarino())
					{
						// Z0 and the twin's Z1 lie on the same vertex; the threshold is strictly
						// above 60, unlike the ladder test.
						fDistInferior01 = pPared.Z0 - pGemela.Z1;
						fDistInferior02 = pPared.Z1 - pGemela.Z0;
						fMinimaDistInferior = math.min(fDistInferior01, fDistInferior02);
						if (fMinimaDistInferior > 60.0f)
						{
							if (!(fDistInferior01 > 0 && fDistInferior02 < 0) || fDistInferior01 < 0 && fDistInferior02 > 0)
							{
								pPared.ActivaFlags((uint)TPARED_FLAG.FLAG_PARED_GANCHO_POSIBLE);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Reads, in file order: zone count and names, a 32-character map name, counts of vertices,
	/// walls, all sectors and overlapping sectors, then vertex, wall and sector records, then the
	/// optional hash.
	/// </summary>
	int CargaMapaBin(ByteBufferParser aParser, CMapa pMapa, bool _bSBEXT_TRUNHAO=false, bool _bCZP00_TRUNHAO =false )
	{
		CZona[] pZonas = null;
		int nRetVal = 0, nProceso = 0;
		TVertice[] paVertices = null;
		TParedCarga[] paParedesCarga = null;
		// NÚMERO DE ZONAS.
		uint uNumZonas = aParser.ReadUint();
		if (uNumZonas > 0) 
		{
			pZonas = Arrays.NewArray<CZona>(uNumZonas);
			// CREACIÓN DE LAS ZONAS.
			for (uint uNumZona = 0; uNumZona < uNumZonas && nRetVal == 0; ++uNumZona) 
			{
				CZona pZona = pZonas[uNumZona];
				nRetVal = CargaZonaBin(aParser, pZona);
			}
		}

		// ESTRUCTURA DEL MAPA.
		if (nRetVal == 0) 
		{
			// Reset to failure; only pMapa.Init can set it back to 0.
			nRetVal = 1;
			String aszNombreMapa = aParser.ReadString(32);
			pMapa.SetNombre(aszNombreMapa); 

			uint uNumVertices = aParser.ReadUint();
			uint uNumParedes = aParser.ReadUint();

			uint uNumSectoresMasParedes = aParser.ReadUint();
			m_uNumSuperpuestos = aParser.ReadUint();
			// Example: 120 sectors with 20 overlapping gives 100 regular sectors at indexes 0–99
			// and overlapping ones at 100–119.
			m_uNumSectores = uNumSectoresMasParedes - m_uNumSuperpuestos;

			paVertices = CargaVerticesBin(aParser, uNumVertices);
			if (paVertices != null) 
			{
				paParedesCarga = CargaParedesBin(aParser, uNumParedes);
				if (paParedesCarga != null) 
				{
					// Sectors take their wall objects from this array in order as CargaSectoresBin
					// walks it.
					m_paParedes = Arrays.NewArray<TPared>(uNumParedes);

					m_paSectores = null;
					m_paSuperpuestos = false;
					if ((m_uNumSectores + m_uNumSuperpuestos) > 0) 
					{
						m_paSectores = Arrays.NewArray<TSector>(m_uNumSectores + m_uNumSuperpuestos);
					}

					if (m_uNumSuperpuestos != 0) 
					{
						m_paSuperpuestos = true;
					}

					if (m_uNumSectores == 0 || m_paSectores != null) 
					{
						if (m_uNumSuperpuestos == 0 || m_paSuperpuestos) 
						{
							CargaSectoresBin(aParser, m_paSectores, pMapa, paParedesCarga, paVertices, m_uNumSectores + m_uNumSuperpuestos, _bSBEXT_TRUNHAO, _bCZP00_TRUNHAO);
							nRetVal = pMapa.Init(uNumVertices, m_uNumSectores, m_uNumSuperpuestos, 
													 uNumZonas, uNumParedes,
													 paVertices, m_paSectores, 
													 m_paSuperpuestos, pZonas, m_paParedes);

							if (nRetVal == 0) 
							{
								if (m_bHashEnFichero) 
								{
									// For the CZP00 file the hash block is not read and nProceso
									// stays 0.
									if (_bCZP00_TRUNHAO == true)
										nProceso = 0;
									else
									nProceso = CargaHash(aParser, pMapa);
								}

								pMapa.PostInit();
							}
						}
					}
				}
			}
			
		}

		// On failure the arrays are dropped and no derived data is computed.
		if (nRetVal == 1) 
		{
			paVertices = null;
			m_paParedes = null;
			m_paSectores = null;
			pZonas = null;
		}
		else if(nProceso==0)
		{
			// Twins must be linked first, because the ladder and hook passes read GetGemela and
			// the twin pass itself computes jump heights.
			CalculaParedesGemelasCapa(m_paSectores, 0, m_uNumSectores);
			CalculaParedesGemelasCapa(m_paSectores, m_uNumSectores, m_uNumSuperpuestos);

			CalculaParedesConPosiblesEscalasDesplegables(m_paSectores, 0, m_uNumSectores);
			CalculaParedesConPosiblesEscalasDesplegables(m_paSectores, m_uNumSectores, m_uNumSuperpuestos);

			CalculaParedesConPosiblesGanchos(m_paSectores, m_uNumSectores);
		}
		paParedesCarga = null;
		// A failed hash load also skips the passes above and turns the whole map into a failure.
		if (nProceso == 1)
		{
			nRetVal = 1;
		}
		return nRetVal;
	}

	TVertice[] CargaVerticesBin(ByteBufferParser aParser, uint uNumVertices) 
	{
		TVertice[] paVertices;
		paVertices = Arrays.NewArray<TVertice>(uNumVertices);
		for (uint i = 0; i < uNumVertices; ++i) 
		{
			// Each vertex record is two floats, x then y.
			paVertices[i].Coords.x = aParser.ReadFloat();
			paVertices[i].Coords.y = aParser.ReadFloat();
		}
		return paVertices;
	}

	TParedCarga[] CargaParedesBin(ByteBufferParser aParser, uint uNumParedes) 
	{
		TParedCarga[] paParedes = null;
		
		paParedes = Arrays.NewArray<TParedCarga>(uNumParedes);
		
		if (paParedes != null) 
		{
			for (uint i = 0; i < uNumParedes; ++i) 
			{
				// Each TParedCarga consumes its own record from the stream.
				paParedes[i].Read(aParser);
			}
		}
		
		return paParedes;
	}

	TSector[] CargaSectoresBin(ByteBufferParser aParser, TSector[] pSectores, CMapa pMapa, 
									   TParedCarga[] pParedesCarga, TVertice[] pVertices, 
									   uint uNumSectores, bool _bSectoresTrunhaosSB=false,
									   bool _bSectoresTrunhaosCZ=false)
	{
		// Running offset into m_paParedes; each sector takes the next NMuros walls.
		uint uNumParedActual = 0;
		if (uNumSectores != 0 && pSectores != null) 
		{
			if(_bSectoresTrunhaosCZ == true)
			{
				// Overwrites vertex 41 with fixed coordinates before any sector reads it.
				pVertices[41].Coords.x = -916;
				pVertices[41].Coords.y = -358;
			}
			for (uint i = 0; i < uNumSectores; ++i) 
			{
				TSector pSector = pSectores[i];

				TSectorCarga sectorCarga = new TSectorCarga();
				sectorCarga.Read(aParser);

				// A sector with zero walls stays uninitialised and consumes no wall indexes.
				if (sectorCarga.NMuros != 0) 
				{
					// Carga del sector.
					pSector.Init(sectorCarga.NMuros, pMapa, i);
					pSector.SetFlags(sectorCarga.Flags);
					// The low byte is the terrain type and the next byte the graphic type: 0x0305
					// gives 5 and 3.
					pSector.SetTipoTerreno(sectorCarga.TipoTerreno & 0xFF);
					pSector.SetTipoTerrenoGrafico((sectorCarga.TipoTerreno & 0xFF00) >> 8);
					pSector.m_uIdentificador = i;
					
					for (int j = 0; j < 3; ++j) 
					{
						pSector.EcuacionPlano[j] = sectorCarga.EcuacionPlano[j];
					}
					
					// Correción del plano para los sectores anomalos.
					if (_bSectoresTrunhaosSB == true)
					{
						// For two fixed sector indexes the third plane coefficient is set to zero.
						if (i == 533 || i == 1819) // Los pilares
						{
							pSector.EcuacionPlano[2] = 0;
						}
					}

					// Redondeamos la altura de los sectores horizontales, a dedo.
					if (pSector.EcuacionPlano[0] == 0 && pSector.EcuacionPlano[1] == 0) 
					{
						// A horizontal plane within 0.05 of an integer is snapped: 12.97 becomes
						// 13, while 12.9 stays.
						float fVal = math.floor(pSector.EcuacionPlano[2] + 0.5f);
						if (math.abs(fVal - pSector.EcuacionPlano[2]) < 0.05f) 
						{
							pSector.EcuacionPlano[2] = fVal;
						}
					}

					pSector.GetpZonas().Bloque[0] = sectorCarga.ListaZonas.Bloque[0];
					pSector.GetpZonas().Bloque[1] = sectorCarga.ListaZonas.Bloque[1];
					pSector.GetpZonas().Bloque[2] = sectorCarga.ListaZonas.Bloque[2];
					pSector.GetpZonas().Bloque[3] = sectorCarga.ListaZonas.Bloque[3];

					pSector.MinX = sectorCarga.BoundingBox3D[0][0];
					pSector.MaxX = sectorCarga.BoundingBox3D[1][0];
					pSector.MinY = sectorCarga.BoundingBox3D[0][1];
					pSector.MaxY = sectorCarga.BoundingBox3D[1][1];

					// Cálculo del centroide.
					TVector3 v3Centroide = new TVector3();
					GlobalMembers.SetVector(ref v3Centroide, 0, 0, 0);

					// The sector shares the TPared objects of m_paParedes starting at
					// uNumParedActual.
					TPared[] apParedes = new TPared[sectorCarga.NMuros];
					for (int nMuro = 0; nMuro < sectorCarga.NMuros; nMuro++)
					{
						apParedes[nMuro] = m_paParedes[uNumParedActual + nMuro];
					}
					pSector.m_paParedes = apParedes;
					// Starts at the last wall so the first vertex also becomes that wall's end
					// height, closing the loop.
					TPared pPared01_tmp = pSector.GetPared(sectorCarga.NMuros - 1);
					
					for (uint j = 0; j < sectorCarga.NMuros; ++j) 
					{
						TPared pPared = pSector.GetParedes()[j];

                        // One index per wall into pParedesCarga, read between the sector records.
                        uint uIndice = aParser.ReadUint();

						uint uIndiceOtraPared = 0;
						if (j == 0) 
						{
							uIndiceOtraPared = sectorCarga.NMuros - 1;
						}
						else 
						{
							uIndiceOtraPared = j - 1;
						}

						pPared.Init(pParedesCarga[uIndice].Flags);

						TVertice pVertInicial = pVertices[pParedesCarga[uIndice].IndiceVerticeInicial];
						pPared.pV0 = pVertInicial;
						// A wall's start vertex is the previous wall's end; for j=0 the previous
						// wall is the last one.
						pSector.GetPared(uIndiceOtraPared).pV1 = pVertInicial;

						int indiceOtroSector = pParedesCarga[uIndice].IndiceSectorOtroLado;
						// -1 marks a wall with no sector on the other side.
						if (indiceOtroSector != -1) 
						{
							// NOTA: El enlace con cualquier otro sector depende del 'indice' del sector, puesto 
							// que se esta utilizando un array para relacionar los sectores con los índices, pero
							// los índices siguen manteniendo la nomenclatura que tenían cuando eran un puntero, es 
							// decir: las dos últimas cifras del índice determinan el mapa al que pertenece, y entonces
							// la asignación debe ser directa.
							if (indiceOtroSector >= m_uNumSectores) 
							{
								pPared.pOtroSector = m_paSectores[indiceOtroSector];
							}
							else 
							{
								pPared.pOtroSector = m_paSectores[indiceOtroSector];
							}
						}
						else 
						{
							// No teníamos nada que enlazar, se lo dejamos a punto por si acaso
							pPared.pOtroSector = null;
						}

						pPared.pSector = pSector;

                        // The height comes from the sector's own plane at that vertex.
                        float fAltura = pSector.GetAlturaUnsafe(pVertInicial.Coords.x, pVertInicial.Coords.y);

						pPared.Z0 = fAltura;
						// The same height ends the previous wall, so neighbouring walls agree at
						// their shared vertex.
						pPared01_tmp.Z1 = fAltura;
						
						v3Centroide.x += pVertInicial.Coords.x;
						v3Centroide.y += pVertInicial.Coords.y;
						v3Centroide.z += fAltura;

                        pPared01_tmp = pPared;
                    }

					// De esta manera me aseguro que siempre estore dentro de la memoria que le he dado.
					uNumParedActual += sectorCarga.NMuros;

					// Centroide.
					float fDivideK = 1.0f / sectorCarga.NMuros;

					// Average of the vertices: a square with corners at x 0 and 10 and height 5
					// gives (5, 5, 5).
					TVector3 centroide = new TVector3();
					GlobalMembers.ScaleVector(ref centroide, v3Centroide, fDivideK);
					pSector.SetCentroide(centroide);

					// Cálculo del vector de la pared.
					for (uint j = 0; j < sectorCarga.NMuros; ++j) 
					{
						TPared pPared = pSector.GetParedes()[j];
						// Needs both end vertices, which are only all set after the previous loop,
						// so this runs separately.
						GlobalMembers.SubVector(ref pPared.VecPared, pPared.GetCoordFinal(), pPared.GetCoordInicial());
					}

					// El mundosectores CZ tiene mal calculada la caja de este sector, por tanto 
					// se recalcula, esta vez bien.
					if( _bSectoresTrunhaosCZ == true && i == 22 )
					{
						// The box is recomputed from the wall start points, which cover every
						// vertex of the sector.
						float _fMinX = 10000000.0f;
						float _fMaxX = -10000000.0f;
						float _fMinY = 10000000.0f;
						float _fMaxY = -10000000.0f;
						for ( int k = 0; k < (int)(sectorCarga.NMuros); ++k )
						{
							TPared _paredAux = pSector.GetParedes()[k];
							if ( _paredAux.GetCoordInicial().x < _fMinX )
								_fMinX = _paredAux.GetCoordInicial().x;
							if ( _paredAux.GetCoordInicial().x > _fMaxX )
								_fMaxX = _paredAux.GetCoordInicial().x;
							if ( _paredAux.GetCoordInicial().y < _fMinY )
								_fMinY = _paredAux.GetCoordInicial().y;
							if ( _paredAux.GetCoordInicial().y > _fMaxY )
								_fMaxY = _paredAux.GetCoordInicial().y;
						}
						pSector.MinX = _fMinX;
						pSector.MaxX = _fMaxX;
						pSector.MinY = _fMinY;
						pSector.MaxY = _fMaxY;
					}
					pSector.SetVelCorriente(0, TAngulo.c_ZeroAng);
				}
			}
		}

		return pSectores;
	}

	int CargaZonaBin(ByteBufferParser aParser, CZona pZona) 
	{
		// The zone name is a fixed 32-character field.
		String aszNombreZona = aParser.ReadString(32);
		return pZona.Init(aszNombreZona);
	}

	int CargaHash(ByteBufferParser aParser, CMapa pMapa) 
	{
		int nRetVal = 0;

		if (pMapa != null) 
		{
			CHashSector pHashSector = pMapa.GetpHashSector();
			if (pHashSector != null) 
			{
				// The tag must equal the value built from 'HASH' or 'HAS2'; anything else fails
				// with 1.
				uint uVersion = aParser.ReadUint();
				if(uVersion == Base.STR2FLI('H', 'A', 'S', 'H') || 
				   uVersion == Base.STR2FLI('H', 'A', 'S', '2'))
				{
					uint sectorSetDimStored = 0;
					if(uVersion == Base.STR2FLI('H', 'A', 'S', '2'))
					{
						sectorSetDimStored = aParser.ReadUint();
						sectorSetDimStored = 0;
					}
					
					uint uNumElems = aParser.ReadUint();

					// Grid dimensions in cells, read as signed ints.
					TVectorI2 _DimXY = default(TVectorI2);
					_DimXY.x = aParser.ReadInt();
					_DimXY.y = aParser.ReadInt();

					TSector[] paSectorSet = null;
					if (sectorSetDimStored != 0)
					{
						paSectorSet = new TSector[sectorSetDimStored];
						nRetVal = pHashSector.InitSinInitRejilla(pMapa.GetMinX(), pMapa.GetMinY(), pMapa.GetMaxX(), pMapa.GetMaxY(), paSectorSet, null);
					}
					else
					{
						nRetVal = pHashSector.InitSinInitRejilla(pMapa.GetMinX(), pMapa.GetMinY(), pMapa.GetMaxX(), pMapa.GetMaxY(), null, null);
					}
					if (nRetVal == 0)
					{
						TablaHashShort<TSector> pTablaHash = pHashSector.GetRejilla();
						pTablaHash.iDimX = _DimXY.x;
						pTablaHash.iDimY = _DimXY.y;
						pTablaHash.bRellena = true;

						if(sectorSetDimStored != 0)
							pTablaHash.bCeldasPropietariasDeArray = false;

						// Rellenamos las celdas.
						int itemsInSectorSet = 0;
						// Rows are indexed by y and columns by x, in file order with y outer and x
						// inner.
						pTablaHash.ppCeldas = new CeldaHashShort<TSector>[_DimXY.y][];
						for (int y = 0; y < _DimXY.y && nRetVal == 0; ++y) 
						{
							pTablaHash.ppCeldas[y] = Arrays.NewArray<CeldaHashShort<TSector>>(_DimXY.x);
							for (int x = 0; x < _DimXY.x && nRetVal == 0; ++x) 
							{
								// Each cell record is a count followed by that many sector
								// indexes.
								uint uNumElemsCelda = aParser.ReadUint();

								if (uNumElemsCelda > 0) 
								{
									CeldaHashShort<TSector> pCelda = pTablaHash.GetCelda((uint)x, (uint)y);

									if (sectorSetDimStored != 0)
									{
										nRetVal = pCelda.Init(uNumElemsCelda, paSectorSet);
									}
									else
									{
										nRetVal = pCelda.Init(uNumElemsCelda);
									}
									
									if (nRetVal == 0) 
									{
										for (uint i = 0; i < uNumElemsCelda; ++i) 
										{
											// Obtenemos el sector adecuado.
											uint uIdxSector = aParser.ReadUint();

											TSector pSector;
											// NOTA: Ver nota en el método CargaSectoresBin.
											if (uIdxSector < pMapa.GetNumSectores()) 
											{
												pSector = pMapa.GetSector(uIdxSector);
											}
											else 
											{
												pSector = pMapa.GetSectorSuperpuesto(uIdxSector - pMapa.GetNumSectores());
											}

											// Lo ponemos en una lista.
											if (sectorSetDimStored != 0)
											{
												paSectorSet[itemsInSectorSet] = pSector;
												itemsInSectorSet++;
											}
											else
											{
												pCelda.InsertaElem(pSector);
											}
										}
									}
								}
							}
						}
					}
					// The CLineaRoce grid gets the same dimensions, and every cell starts empty.
					if (nRetVal == 0) 
					{
						TablaHashShort<CLineaRoce> pTablaHashLineasRoce = pHashSector.GetpRejillaLineasRoce();
						pTablaHashLineasRoce.iDimX = _DimXY.x;
						pTablaHashLineasRoce.iDimY = _DimXY.y;
						pTablaHashLineasRoce.bRellena = true;

						pTablaHashLineasRoce.ppCeldas = new CeldaHashShort<CLineaRoce>[_DimXY.y][];
						for (int y = 0; y < _DimXY.y && nRetVal == 0; ++y)
						{
							pTablaHashLineasRoce.ppCeldas[y] = Arrays.NewArray<CeldaHashShort<CLineaRoce>>(_DimXY.x);
							for (int x = 0; x < _DimXY.x && nRetVal == 0; ++x)
							{
								nRetVal = pTablaHashLineasRoce.GetCelda((uint)x, (uint)y).Init(0);
							}
						}
					}

					pHashSector.CompleteInit();
				} 
				else 
				{
					nRetVal = 1;
				}
			}
			else 
			{
				nRetVal = 1;
			}
		}
		else 
		{
			nRetVal = 1;
		}

		return nRetVal;
	}

	void CalculaParedesGemelasCapa(TSector[] paSectores, uint anOffset, uint uNumSectores) 
	{
		if (uNumSectores != 0) 
		{
			for (uint i = 0; i < uNumSectores; ++i) 
			{
				TSector pSector = paSectores[i + anOffset];
				for (uint c = 0; c < pSector.GetNumParedes(); ++c) 
				{
					TPared pPared = pSector.GetParedes()[c];
					bool bFound = false;

					TSector pOtroSector = pPared.GetOtroSector();
					if (pOtroSector != null) 
					{
						for (uint o = 0; o < pOtroSector.GetNumParedes() && !bFound; ++o)
						{
							TPared pCand = pOtroSector.GetParedes()[o];
							// A twin is a wall of the neighbour whose start is this wall's end and
							// whose end is this wall's start, compared by reference.
							if (object.ReferenceEquals(pCand.GetInicio(), pPared.GetFinal()) && object.ReferenceEquals(pCand.GetFinal(), pPared.GetInicio()))
							{
								bFound = true;
								pPared.pParedGemela = pCand;
								pCand.pParedGemela = pPared;

								// The regular neighbour's wall then points back at the overlapping
								// sector.
								if (pSector.EsSuperpuesto() && !pOtroSector.EsSuperpuesto()) 
								{
									pCand.pOtroSector = pSector;
								}

								// Climbability is copied to whichever side lacks it.
								if (pPared.EsEscalable()) 
								{
									pCand.ActivaFlags((uint)TPARED_FLAG.FLAG_PARED_ES_ESCALABLE);
								}
								else if (pCand.EsEscalable()) 
								{
									pPared.ActivaFlags((uint)TPARED_FLAG.FLAG_PARED_ES_ESCALABLE);
								}
							}
						}

						// Runs for every wall that has a neighbour sector.
						CalculaSaltoMaximo(pPared);
					} 
					else 
					{
						pPared.pParedGemela = null;
					}
				}
			}
		}
	}

	void CalculaSaltoMaximo(TPared pPared) 
	{
		// Cleared first so a recomputation never keeps a stale flag.
		pPared.DesactivaFlags((uint)TPARED_FLAG.FLAG_PARED_ENCARAMABLE_ENTRE_PLANOS);

		if (pPared.GetGemela() != null) 
		{
			// Differences between twin and wall at both shared vertices. Example: wall at 10 at
			// both ends, twin at 50 gives 40 and 40, so fSaltoMaximo is 40.
			float fDistInferior01 = pPared.GetGemela().Z1 - pPared.Z0;
			float fDistInferior02 = pPared.GetGemela().Z0 - pPared.Z1;

			// Evitamos picos en la zanga.
			if (math.abs(fDistInferior01) < 0.2f) 
			{
				fDistInferior01 = 0.0f;
			}
			
			if (math.abs(fDistInferior02) < 0.2f) 
			{
				fDistInferior02 = 0.0f;
			}

			pPared.fSaltoMaximo = math.max(math.abs(fDistInferior01), math.abs(fDistInferior02));
			// Pared que corresponde a la misma.
			if (pPared.pSector.EsSuperpuesto()) 
			{
				pPared.GetGemela().fSaltoMaximo = pPared.fSaltoMaximo;
			}

			if (pPared.pSector.EsTransitable() && !pPared.pSector.EsTerrenoAguaProfunda() && !pPared.pSector.EsTerrenoSubmarino() &&
			   pPared.pOtroSector.EsTransitable() && !pPared.pOtroSector.EsTerrenoAguaProfunda() && !pPared.pOtroSector.EsTerrenoSubmarino()) 
			{
				// Rejects cases where the twin is above at one end and below at the other.
				if (!(fDistInferior01 > 0 && fDistInferior02 < 0) && !(fDistInferior01 < 0 && fDistInferior02 > 0)) 
				{
					// Inclusive range: 35 and 50 qualify, 34.9 does not.
					if (pPared.fSaltoMaximo >= 35.0f &&
						pPared.fSaltoMaximo <= 50.0f &&
						(pPared.GetFlags() & (uint)TPARED_FLAG.FLAG_ES_ESTALACTITA) == 0 &&
						(pPared.GetGemela().GetFlags() & (uint)TPARED_FLAG.FLAG_ES_ESTALACTITA) == 0 &&
						object.ReferenceEquals(pPared.GetGemela().pOtroSector, pPared.pSector)) 
					{
						pPared.ActivaFlags((uint)TPARED_FLAG.FLAG_PARED_ENCARAMABLE_ENTRE_PLANOS);
					}
				}
			}

			if (pPared.pSector.EsSuperpuesto()) 
			{
				if (pPared.EsEncaramable()) 
				{
					pPared.GetGemela().ActivaFlags((uint)TPARED_FLAG.FLAG_PARED_ENCARAMABLE_ENTRE_PLANOS);
				}
				else 
				{
					pPared.GetGemela().DesactivaFlags((uint)TPARED_FLAG.FLAG_PARED_ENCARAMABLE_ENTRE_PLANOS);
				}
			}

			// Sólo se mira la zanga. Se pasa la zanga como zona caminable.
			if (fDistInferior01 < 0 || fDistInferior02 < 0) 
			{
				pPared.ActivaFlags((uint)TPARED_FLAG.FLAG_PARED_ES_POSIBLE_CAIDA_HERIDO);
			}
		}
		else 
		{
			// With no twin the jump is treated as practically impossible.
			pPared.fSaltoMaximo = 100000000.0f;
		}
	}

	/// <summary>
	/// For each overlapping sector, every sector below it is flagged as covered; the shared
	/// iterator is reset with Set and released with End on each pass.
	/// </summary>
	void CalculaFlagsCubiertoMapa(CMapa pMapa) 
	{
		for (uint uNumSuperpuesto = 0; uNumSuperpuesto < pMapa.GetNumSuperpuestos(); ++uNumSuperpuesto) 
		{
			TSector pSector = pMapa.GetSectorSuperpuesto(uNumSuperpuesto);
			CDynamicSet<TSector> pSet = new CDynamicSet<TSector>(8);
			pSector.CalcSectoresBajoSuperpuesto(pSet);

			m_TSector_Set_Iter.Set(pSet, false);
			while (!m_TSector_Set_Iter.IsAtEnd) 
			{
				((TSector)m_TSector_Set_Iter).ActivaFlags((uint)TSector.TSECTOR_FLAG.FLAG_SECTOR_CUBIERTO);
				m_TSector_Set_Iter++;
			}
			m_TSector_Set_Iter.End();
		}
	}

	// -------------------------------------------------------------------------
	// Miembros

	bool m_bOk;
	/// <summary>
	/// True only when the last expected map loaded and the world was built.
	/// </summary>
	bool m_bCargaExitosa;
	bool m_bHashEnFichero;
	
	CMundoSectores m_pMundoSectores;
	CMapa[] m_pMapas;
	uint m_uNumMapas, m_uNumMapasCargados;
	TSector[] m_paSectores;
	uint m_uNumSectores;
	bool m_paSuperpuestos;
	uint m_uNumSuperpuestos;
	TPared[] m_paParedes;
	bool m_bParedesSolidasFinalMundo, m_bParedesSolidasGolpeables;

	// Zonas caminables
	CLinkedListPtr<CZona> m_ListaZonas = new CLinkedListPtr<CZona>();

	
	CDynamicSetIterator<TSector> m_TSector_Set_Iter = new CDynamicSetIterator<TSector>();
}
