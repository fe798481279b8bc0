/*
 * Runs the world's per-frame object lists and builds the world while a level loads. Collidable
 * creatures run in two calls that share a saved list position. Silhouette flashing reruns only
 * while it is still active. Particles, bullets and effects are removed once they finish, and
 * bullets are tested against collidable creatures before they run. The Init_ routines read CMsb
 * configuration nodes and mostly return 0 to go on or 1 to stop, and several depend on earlier
 * ones: the light mode feeds the scenario manager, the sector maps must exist before scenarios and
 * floating zones use them, and cacheStrings must fill the list hashes before creature lists are
 * read.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public partial class CMundo {
	/// <summary>
	/// Runs the first share of the executable creatures and leaves m_splitNode on the first one not
	/// run, so EjecutaBichos_Update2 can finish the list later. With 10 creatures and
	/// s_splitPercent 50, 10*50/100 = 5 run here. With 4 or fewer creatures the percentage is
	/// skipped and all of them run here.
	/// </summary>
	private void EjecutaBichos_Update1() {
		m_splitNode = m_BichosEjecutables.m_ListaReal.m_list.First;
		int i = (int)m_BichosEjecutables.Cuenta();
		if( i > 4 ) {
			i = i * CMundo.s_splitPercent / 100;
		}
		// Stops early if the list ends before the count is used up, which leaves m_splitNode null.
		for( ; m_splitNode != null && i > 0; --i ) {
			m_splitNode.Value.Run();
			m_splitNode = m_splitNode.Next;
		}
	}

	/// <summary>
	/// Runs every creature from the node Update1 stopped at to the end of the list. It must come
	/// after Update1 in the same pass. After a finished pass m_splitNode is null, so a second call
	/// without Update1 runs nothing.
	/// </summary>
	private void EjecutaBichos_Update2() {
		while( m_splitNode != null ) {
			m_splitNode.Value.Run();
			m_splitNode = m_splitNode.Next;
		}
	}

	/// <summary>
	/// The world-object and enemy groups rerun when their pending flag was left set by the last
	/// call, when the game flash mask (3u or 12u) is set, or when bSiempre is true.
	/// </summary>
	private void EjecutaBichosFlasheables( bool bSiempre = false ) {
		bool cond = Globals.g_pJuego.FlagsFlash_IsSet( 3u );
		// The pending flag is cleared and then set again if any creature without its own flash
		// flags still gets true from RunSilueta, so the group keeps running on later calls until
		// every silhouette reports false.
		if( EjecutaBichosFlasheables_bFlashObjetosMundoPendiente || cond || bSiempre ) {
			EjecutaBichosFlasheables_bFlashObjetosMundoPendiente = false;
			for( LinkedListNode<CBicho> node = m_BichosFlasheables_ObjetosMundo.realList.First;
				node != null; node = node.Next ) {
				CBicho bicho = node.Value;
				if( !bicho.FlagsFlash_IsAnySet() && bicho.RunSilueta() ) {
					EjecutaBichosFlasheables_bFlashObjetosMundoPendiente = true;
				}
			}
		}
		bool cond2 = Globals.g_pJuego.FlagsFlash_IsSet( 12u );
		if( EjecutaBichosFlasheables_bFlashEnemigosPendiente || cond2 || bSiempre ) {
			EjecutaBichosFlasheables_bFlashEnemigosPendiente = false;
			for( LinkedListNode<CBicho> node2 = m_BichosFlasheables_Enemigos.realList.First;
				node2 != null; node2 = node2.Next ) {
				CBicho bicho2 = node2.Value;
				if( !bicho2.FlagsFlash_IsAnySet() && bicho2.RunSilueta() ) {
					EjecutaBichosFlasheables_bFlashEnemigosPendiente = true;
				}
			}
		}
		// The additional list runs on every call. RunSilueta is called first here for each
		// creature, even one with flash flags set. A creature is taken off the list only when
		// RunSilueta returns false and none of its flash flags are set.
		for( LinkedListNode<CBicho> node3 = m_BichosFlasheables_Adicionales.realList.First;
			node3 != null; node3 = node3.Next ) {
			CBicho bicho3 = node3.Value;
			if( !bicho3.RunSilueta() && !bicho3.FlagsFlash_IsAnySet() ) {
				SacaBichoDeListaFlasheableAdicional( bicho3 );
			}
		}
	}

	/// <summary>
	/// Only entes whose flag mask 1u is set are run, and null entries are skipped.
	/// </summary>
	private void EjecutaEntes() {
		for( LinkedListNode<CEnte> node = m_Entes.realList.First;
			node != null; node = node.Next ) {
			CEnte ente = node.Value;
			if( ente != null && ente.GetFlags().IsSet( 1u ) ) {
				ente.Run();
			}
		}
	}

	/// <summary>
	/// The iterator moves forward only when the particle stays. After BorraAct removes a finished
	/// one, the loop carries on from wherever the iterator was left. End closes the pass that Set
	/// began.
	/// </summary>
	private void EjecutaParticulas() {
		m_Particulas_Iter.Set( m_Particulas, true );
		for( ; !m_Particulas_Iter.IsAtEnd; ) {
			CVisualParticleSystem node = (CVisualParticleSystem)m_Particulas_Iter;
			node.Run();
			if( node.IsFinished() ) {
				m_Particulas_Iter.BorraAct();
			} else {
				m_Particulas_Iter++;
			}
		}
		m_Particulas_Iter.End();
	}

	/// <summary>
	/// A bullet that is active is checked for hits before its own Run. Whether it is finished is
	/// checked after Run, and then it is removed from the list.
	/// </summary>
	private void EjecutaBalas() {
		m_IteratorListaBalas.Set( m_Balas, true );
		for( ; !m_IteratorListaBalas.IsAtEnd; ) {
			CBala bala = (CBala)m_IteratorListaBalas;
			if( bala.EsActiva() ) {
				AcribillaBichos( bala );
			}
			bala.Run();
			if( bala.IsFinished() ) {
				bala = null;
				m_IteratorListaBalas.BorraAct();
			} else {
				m_IteratorListaBalas++;
			}
		}
		m_IteratorListaBalas.End();
	}

	/// <summary>
	/// Tests one bullet against every creature in the global world's collidable list. A hit needs
	/// all of these: the bullet is sensitive to the creature, the creature has a sector on the same
	/// map as the bullet's destination, and a cylinder of the bullet's radius at its destination
	/// meets the creature's volume placed at its position and angle. The heights must also overlap.
	/// </summary>
	private void AcribillaBichos( CBala pBala ) {
		// The top of the bullet is its destination z plus its height. For example, z 10 with
		// height 2 gives a top of 12.
		float alturaBala = pBala.GetPosDestino().z + pBala.GetAltura();
		foreach( CBicho cbicho in Globals.g_pMundo.GetListaBichosChocables().realList ) {
			CVolColision pVolumenChoqueBicho = cbicho.GetVolColision();
			if( cbicho != null && pVolumenChoqueBicho != null && pBala != null && pBala.EsSensible( cbicho ) && cbicho.GetSector() != null && ( cbicho.GetSector().GetMapa() == pBala.GetSectorDestino().GetMapa() ) && CVolColision.SiIntersecaCilindroConVolumen( pBala.GetPosDestino(), pBala.GetRadio(),
				pVolumenChoqueBicho, cbicho.m_DescPos.Posicion, cbicho.GetAngulo() ) ) {
				float alturaBicho = cbicho.m_DescPos.Posicion.z + pVolumenChoqueBicho.GetAltura();
				// The two vertical spans must overlap, and touching counts as a hit. A bullet
				// spanning 10 to 12 hits a creature standing at z 12, because 12 > 12 is false.
				if( !( cbicho.m_DescPos.Posicion.z > alturaBala ) && !( pBala.GetPosDestino().z > alturaBicho ) ) {
					pBala.NotificaChocaCon( cbicho );
				}
			}
		}
	}

	/// <summary>
	/// Runs the same remove-or-advance loop as EjecutaParticulas, over the effects list.
	/// </summary>
	private void EjecutaEfectos() {
		m_IteratorListaEfectos.Set( m_Efectos, true );
		for( ; !m_IteratorListaEfectos.IsAtEnd; ) {
			CEfecto node = ( (CEfecto)m_IteratorListaEfectos );
			node.Run();
			if( node.IsFinished() ) {
				m_IteratorListaEfectos.BorraAct();
			} else {
				m_IteratorListaEfectos++;
			}
		}
		m_IteratorListaEfectos.End();
	}

	/// <summary>
	/// Keeps the list free of duplicates. It returns 0 when the creature was inserted and 1 when it
	/// was already in the list.
	/// </summary>
	private int MeteBichoEnLista( CBicho pBicho, CLinkedListPtrPlus<CBicho> pLista ) {
		int result;
		if( !pLista.EstaInsertado( pBicho ) ) {
			pLista.Inserta( pBicho );
			result = 0;
		} else {
			result = 1;
		}
		return result;
	}

	private int MeteBichoEnLista( CBicho pBicho, CLinkedListPtr<CBicho> pLista ) {
		int result;
		if( !pLista.EstaInsertado( pBicho ) ) {
			pLista.Inserta( pBicho );
			result = 0;
		} else {
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Always returns 0, whether or not the creature was in the list.
	/// </summary>
	private int SacaBichoDeLista( CBicho pBicho, CLinkedListPtrPlus<CBicho> pLista ) {
		pLista.Saca( pBicho );
		return 0;
	}

	/// <summary>
	/// Returns 0 when Saca reports that it removed the creature, and 1 otherwise.
	/// </summary>
	private int SacaBichoDeLista( CBicho pBicho, CLinkedListPtr<CBicho> pLista ) {
		int result;
		if( !pLista.Saca( pBicho ) ) {
			result = 1;
		} else {
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Works like MeteBichoEnLista for entes: 0 when inserted, 1 when already present.
	/// </summary>
	private int MeteEnteEnLista( CEnte pEnte, CLinkedListPtr<CEnte> pLista ) {
		int result;
		if( !pLista.EstaInsertado( pEnte ) ) {
			pLista.Inserta( pEnte );
			result = 0;
		} else {
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Returns 0 when Saca removed the ente, and 1 otherwise.
	/// </summary>
	private int SacaEnteDeLista( CEnte pEnte, CLinkedListPtr<CEnte> pLista ) {
		int result;
		if( !pLista.Saca( pEnte ) ) {
			result = 1;
		} else {
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Builds a new animation data manager from the two animation data folders. Any nonzero return
	/// from its Init becomes 1.
	/// </summary>
	private int Init_DatosAnimacion() {
		int result = 0;
		m_pGestorDatosAnimacion = new CGestorDatosAnimacion();
		if( m_pGestorDatosAnimacion != null ) {
			if( m_pGestorDatosAnimacion.Init( "DATA\\ANIMS\\GRL\\", "DATA\\ANIMS\\ABI\\" ) != 0 ) {
				result = 1;
			}
		} else {
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Sets iLuzAmbiente from three optional keys, where a later key overrides an earlier one: 0 by
	/// default, 1 for NOCTURNA, 2 for VIRADO_SEPIA and 3 for COLORIZE. If both NOCTURNA and
	/// VIRADO_SEPIA are true, the result is 2. Missing keys count as false. The method always
	/// returns 0.
	/// </summary>
	private int Init_DatosLuzAmbiente( CMsb pMsb ) {
		int result = 0;
		bool nocturna = false;
		if( result == 0 ) {
			CMsb cmsb = pMsb.FindKey( "NOCTURNA" );
			if( cmsb != null ) {
				nocturna = cmsb.GetBool();
			} else {
				nocturna = false;
			}
		}
		m_DatosLuzAmbiente.iLuzAmbiente = (nocturna ? 1 : 0);
		bool viradoSepia = false;
		if( result == 0 ) {
			CMsb cmsb2 = pMsb.FindKey( "VIRADO_SEPIA" );
			if( cmsb2 != null ) {
				viradoSepia = cmsb2.GetBool();
			} else {
				viradoSepia = false;
			}
		}
		m_DatosLuzAmbiente.iLuzAmbiente = ( viradoSepia ? 2 : m_DatosLuzAmbiente.iLuzAmbiente );
		CMsb cmsb3 = pMsb.FindKey( "COLORIZE" );
		// COLORIZE counts only when it has exactly three indexed values, read as r, g and b. Each
		// value is cast to byte. With any other count the colour and mode are left as set above.
		if( cmsb3 != null && cmsb3.GetNumIndexed() == 3 ) {
			m_DatosLuzAmbiente.iLuzAmbiente = 3;
			m_DatosLuzAmbiente.Color.r = (byte)( cmsb3.GetByIndex( 0 ).GetInt() );
			m_DatosLuzAmbiente.Color.g = (byte)( cmsb3.GetByIndex( 1 ).GetInt() );
			m_DatosLuzAmbiente.Color.b = (byte)( cmsb3.GetByIndex( 2 ).GetInt() );
		}
		return result;
	}

	/// <summary>
	/// Each entry holds a type name at index 0 and init data at index 1. An unknown type, where
	/// CreaEnte returns null, is skipped without error. A missing index 1 or a nonzero Init return
	/// sets the result to 1 and ends the loop.
	/// </summary>
	private int Init_Entes( CMsb pMsbListaEntes ) {
		int i = 0;
		int numEntes = pMsbListaEntes.GetNumIndexed();
		// The loop body runs only when numEntes > 0, so the progress division below never divides
		// by zero.
		for( int j = 0; j < numEntes && i == 0; ++j ) {
			CMsb cmsb = pMsbListaEntes.GetByIndex( j );
			if( cmsb != null ) {
				CMsb.INIT_INDEX_STR_OBLIGATORIO( cmsb, 0, out string tipoEnte, "Desconocido" );
				if( i == 0 ) {
					CEnte cente = RegistroEntes.CreaEnte( tipoEnte );
					if( cente != null ) {
						if( i == 0 ) {
							CMsb cmsb2 = cmsb.GetByIndex( 1 );
							int resultInit = 1;
							if( cmsb2 != null ) {
								resultInit = cente.Init( cmsb2 );
							}
							if( cmsb2 != null && resultInit != 0 ) {
								i = 1;
							}
							if( cmsb2 == null ) {
								i = 1;
							}
						}
						if( i == 0 ) {
							// An ente whose token already names an ente in the world is dropped
							// and never added, so the first entry with a token wins.
							if( GetEntePorToken( cente.GetToken(), false ) == null ) {
								MeteEnteEnMundo( cente );
							} else {
								cente = null;
							}
						}
					}
				}
			}
			// Progress is j*100/numEntes taken before the entry counts, so it reaches
			// (numEntes-1)*100/numEntes and never 100 inside this loop.
			Globals.g_pBarraProgreso.Set( CBarraProgreso.InternalEnum.CM, CBarraProgreso.InternalEnum.CM_ENTES, j * 100 / numEntes );
		}
		return i;
	}

	/// <summary>
	/// Fills the static hashes that Init_Bicho_Listas compares against, so it has to run before any
	/// creature lists are read.
	/// </summary>
	public static void cacheStrings() {
		m_CHOC = Globals.StringHash( "CHOC" );
		m_OCLU = Globals.StringHash( "OCLU" );
		m_VISI = Globals.StringHash( "VISI" );
		m_SELE = Globals.StringHash( "SELE" );
		m_SELP = Globals.StringHash( "SELP" );
		m_ESQU = Globals.StringHash( "ESQU" );
		m_EJEC = Globals.StringHash( "EJEC" );
		m_FLAS = Globals.StringHash( "FLAS" );
		m_FLAE = Globals.StringHash( "FLAE" );
	}

	/// <summary>
	/// Adds the creature to the world lists named under LISTAS by hash: CHOC 8, OCLU 16, VISI 4,
	/// SELE 1, SELP 2, ESQU 32, EJEC 64, FLAS 128 and FLAE 256. Unrecognised names are ignored, and
	/// the result stays 0.
	/// </summary>
	private int Init_Bicho_Listas( CMsb pMsbBicho, CBicho pb ) {
		int i = 0;
		CMsb cmsb = pMsbBicho.FindKey( "LISTAS" );
		if( cmsb != null ) {
			int numListas = cmsb.GetNumIndexed();
			for( int j = 0; j < numListas && i == 0; ++j ) {
				CMsb.INIT_INDEX_STR_OBLIGATORIO( cmsb, j, out string nombreLista, "Desconocido" );
				if( i == 0 ) {
					int hashLista = Globals.StringHash( nombreLista );
					if( hashLista == m_CHOC ) {
						MeteBichoEnListas( pb, 8u, true );
					} else if( hashLista == m_OCLU ) {
						MeteBichoEnListas( pb, 16u, true );
					} else if( hashLista == m_VISI ) {
						MeteBichoEnListas( pb, 4u, true );
					} else if( hashLista == m_SELE ) {
						MeteBichoEnListas( pb, 1u, true );
					} else if( hashLista == m_SELP ) {
						MeteBichoEnListas( pb, 2u, true );
					} else if( hashLista == m_ESQU ) {
						MeteBichoEnListas( pb, 32u, true );
					} else if( hashLista == m_EJEC ) {
						MeteBichoEnListas( pb, 64u, true );
					} else if( hashLista == m_FLAS ) {
						MeteBichoEnListas( pb, 128u, true );
					} else if( hashLista == m_FLAE ) {
						MeteBichoEnListas( pb, 256u, true );
					}
				}
			}
		}
		return i;
	}

	/// <summary>
	/// Needs iLuzAmbiente from Init_DatosLuzAmbiente and the sector maps from
	/// Init_Escenarios_SoloSectores. After the manager loads, each visual scenario's flags
	/// recompute the solid and hittable walls of the map with the same index and rebuild its solid
	/// wall groups. A scenario whose map is null is skipped.
	/// </summary>
	private int Init_Escenarios( CMsb pMsbListaEscenarios_Mis, CMsb pMsbListaEscenarios_Bas, string pszDirectorio, CMsb _pDatosEspeciales ) {
		Debug.Log( "[LoadGame] InitEscenarios start" );
		int result = 0;
		m_pGestorEscenarios = new CGestorEscenarios();
		if( m_pGestorEscenarios != null ) {
			if( m_pGestorEscenarios.Init( pMsbListaEscenarios_Mis, pMsbListaEscenarios_Bas, pszDirectorio, m_DatosLuzAmbiente.iLuzAmbiente, _pDatosEspeciales ) != 0 ) {
				result = 1;
			} else {
				for( int i = 0; i < m_pGestorEscenarios.GetNumEscenariosMundoVisual(); i++ ) {
					Debug.Log( "[LoadGame] InitEscenarios --> " + i );
					CDescEscenario descEscenario = m_pGestorEscenarios.GetDescEscenario( i );
					bool paredesFinal = descEscenario.ParedesSolidasFinMundo();
					bool bFlagParedesSolidasGolpeables = descEscenario.ParedesSolidasGolpeables();
					CMapa mapa = Globals.g_pMundo.GetMundoSectores().GetMapa( i );
					if( mapa != null ) {
						mapa.RecalculaParedesSolidasYGolpeablesSectores( paredesFinal, bFlagParedesSolidasGolpeables );
						mapa.CalculaGruposParedesSolidas();
					}
				}
			}
		} else {
			result = 1;
		}
		Debug.Log( "[LoadGame] InitEscenarios end" );
		return result;
	}

	/// <summary>
	/// The loader is sized for the total number of entries in both lists. The mission list is
	/// loaded before the base list, and both share iIndice, so maps get consecutive indices across
	/// the two. If both lists are null or empty, the result is 1.
	/// </summary>
	private int Init_Escenarios_SoloSectores( CMsb pMsbListaEscenarios_Mis, CMsb pMsbListaEscenarios_Bas, string pszDirectorio, CMsb _pEspecialEscenarios ) {
		int result = 0;
		int numEntradas = 0;
		if( pMsbListaEscenarios_Mis != null ) {
			numEntradas += pMsbListaEscenarios_Mis.GetNumIndexed();
		}

		if( pMsbListaEscenarios_Bas != null ) {
			numEntradas += pMsbListaEscenarios_Bas.GetNumIndexed();
		}

		if( numEntradas != 0 ) {
			CCargadorMundoSectores cargadorMundoSectores = new CCargadorMundoSectores();
			result = cargadorMundoSectores.Init( (uint)numEntradas );
			int iIndice = 0;
			if( result == 0 && pMsbListaEscenarios_Mis != null ) {
				result = Init_Escenarios_SoloSectores_UnaSolaLista( cargadorMundoSectores, pMsbListaEscenarios_Mis, ref iIndice, pszDirectorio, _pEspecialEscenarios );
			}

			if( result == 0 && pMsbListaEscenarios_Bas != null ) {
				result = Init_Escenarios_SoloSectores_UnaSolaLista( cargadorMundoSectores, pMsbListaEscenarios_Bas, ref iIndice, pszDirectorio, _pEspecialEscenarios );
			}

			if( result == 0 ) {
				// A null sector world after loading counts as failure. Otherwise covered flags are
				// computed only once every map is in.
				m_pMundoSectores = cargadorMundoSectores.GetMundoSectores();
				if( m_pMundoSectores == null ) {
					result = 1;
				} else {
					cargadorMundoSectores.CalculaFlagsCubiertos();
				}
			}
		} else {
			result = 1;
		}

		return result;
	}

	/// <summary>
	/// Loads one sectors file for each entry that names one, at index piIndice, and then moves the
	/// index on. Entries without a file leave the index unchanged, so the loader's capacity can be
	/// larger than the number of maps loaded. The result stays 0 in this loop.
	/// </summary>
	private int Init_Escenarios_SoloSectores_UnaSolaLista( CCargadorMundoSectores pCargadorMundoSectores, CMsb pMsb, ref int piIndice, string pszDirectorio, CMsb _pEspecialEscenarios ) {
		int result = 0;
		int numEntradas = pMsb.GetNumIndexed();
		for( int i = 0; i < numEntradas && result == 0; i++ ) {
			CMsb cmsb = pMsb.GetByIndex( i );
			if( cmsb != null ) {
				bool pbNocturno = false;
				string key = cmsb.FindKey( "NOMBRE" ).GetStr();
				// The first special entry whose NOMBRE matches decides whether this scenario is
				// nocturnal. Later matches are not looked at.
				if( _pEspecialEscenarios != null ) {
					bool especialEncontrado = false;
					uint numEspeciales = (uint)_pEspecialEscenarios.GetNumIndexed();
					uint iEspecial = 0u;
					while( !especialEncontrado && iEspecial < numEspeciales ) {
						CMsb cmsb2 = _pEspecialEscenarios.GetByIndex( (int)iEspecial );
						if( Base.strcmp( key, cmsb2.FindKey( "NOMBRE" ).GetStr() ) == 0 ) {
							pbNocturno = cmsb2.FindKeyedBool( "NOCTURNO", false );
							especialEncontrado = true;
						}

						iEspecial += 1u;
					}
				}

				// The wall flags are set on the loader before the load call, so they apply to the
				// file loaded for this entry.
				pCargadorMundoSectores.SetParedesSolidasFinalMundo( cmsb.FindKeyedBool( "PAREDESSOLIDAS_FINALMUNDO", false ) );
				pCargadorMundoSectores.SetParedesSolidasGolpeables( cmsb.FindKeyedBool( "PAREDESSOLIDAS_GOLPEABLES", false ) );
				string pszFichero = "";
				if( pbNocturno ) {
					CMsb.INIT_STR( cmsb, "SECTORES_NOCHE", out pszFichero, "" );
				}

				// An empty SECTORES_NOCHE, or a scenario that is not nocturnal, falls back to
				// SECTORES.
				if( pszFichero.Length == 0 ) {
					CMsb.INIT_STR( cmsb, "SECTORES", out pszFichero, "" );
				}

				if( pszFichero.Length > 0 ) {
					string conexiones = pszDirectorio + pszFichero;
					pCargadorMundoSectores.CargaMundoSectoresBin( conexiones, (uint)piIndice );
					piIndice++;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Replaces any previous instance with a fresh one and always returns 0, whatever Init does.
	/// </summary>
	private int Init_Intendencia( CMsb _pdata ) {
		int result = 0;
		m_pIntendencia = null;
		m_pIntendencia = new CIntendencia();
		m_pIntendencia.Init( _pdata );
		return result;
	}

	/// <summary>
	/// Same pattern as Init_Intendencia: a fresh instance each time, and the result is always 0.
	/// </summary>
	private int Init_ZonasPerdidasAlemanes( CMsb _pdata ) {
		int result = 0;
		m_pZonasPerdidasAlemanes = null;
		m_pZonasPerdidasAlemanes = new CZonasPerdidas();
		m_pZonasPerdidasAlemanes.Init( _pdata );
		return result;
	}

	/// <summary>
	/// Builds a new ambient sound manager over any old one and always returns 0.
	/// </summary>
	private int Init_SonidosAmbiente( CMsb _pdata ) {
		int result = 0;
		if( m_pGestorSonidosAmbiente != null ) {
			m_pGestorSonidosAmbiente = null;
		}

		m_pGestorSonidosAmbiente = new CGestorSonidosAmbiente();
		m_pGestorSonidosAmbiente.Init( _pdata );
		return result;
	}

	/// <summary>
	/// An empty rail list returns 0 without creating m_pMundoRailes. Otherwise the result is 0 only
	/// when the rail world's Init, the loader's Init and Carga all return 0. Only then are the
	/// manoeuvrable edge groups built.
	/// </summary>
	private int Init_Railes( CMsb pMsbListaRailes ) {
		int result = 1;
		if( pMsbListaRailes.GetNumIndexed() != 0 ) {
			m_pMundoRailes = new CMundoRailes();
			if( m_pMundoRailes != null && m_pMundoRailes.Init() == 0 ) {
				CCargadorMundoRailes cargadorMundoRailes = new CCargadorMundoRailes();
				if( cargadorMundoRailes.Init( m_pMundoRailes ) == 0 && cargadorMundoRailes.Carga( pMsbListaRailes ) == 0 ) {
					result = 0;
				}
			}

			if( result == 0 ) {
				m_pMundoRailes.CreaGruposAristasManiobrables();
			}
		} else {
			result = 0;
		}

		return result;
	}

	/// <summary>
	/// Each cable is added to m_ListaCables before its Init runs, and Init's return is not used. A
	/// null entry sets the result to 1 and stops. An empty list gives 0.
	/// </summary>
	private int Init_Cables( CMsb pMsbListaCables ) {
		int result = 0;
		uint numCables = (uint)pMsbListaCables.GetNumIndexed();
		if( numCables > 0u ) {
			for( uint iCable = 0u; iCable < numCables && result == 0; iCable += 1u ) {
				CMsb cmsb = pMsbListaCables.GetByIndex( (int)iCable );
				if( cmsb != null ) {
					CCable cCable = new CCable();
					if( cCable != null ) {
						m_ListaCables.Inserta( cCable );
						cCable.Init( cmsb );
					} else {
						result = 1;
					}
				} else {
					result = 1;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// A null list gives 1 and an empty list gives 0. A facade stops the loop when its Init returns
	/// exactly 1 or when it cannot be inserted. If its area fails to build, the facade is kept with
	/// no area and loading goes on. Each area gets an automatic name from the "Fachada" prefix.
	/// </summary>
	private int Init_Fachadas( CMsb pMsbListaFachadas_Mis ) {
		int result = 1;
		if( pMsbListaFachadas_Mis != null ) {
			uint numFachadas = (uint)pMsbListaFachadas_Mis.GetNumIndexed();
			if( numFachadas > 0u ) {
				result = 0;
				for( uint iFachada = 0u; result == 0 && iFachada < numFachadas; iFachada += 1u ) {
					CMsb cmsb = pMsbListaFachadas_Mis.GetByIndex( (int)iFachada );
					if( cmsb != null ) {
						CFachada cfachada = new CFachada();
						if( cfachada == null || cfachada.Init( cmsb ) == 1 || !m_ListaFachadas.Inserta( cfachada ) ) {
							cfachada = null;
							result = 1;
						} else {
							CArea cArea = RegistroArea.CreaArea( "Fachada" );
							if( cArea != null && ( (CAreaFachada)cArea ).Init( cfachada ) == 0 ) {
								CToken cToken = new CToken();
								m_pCreadorNombresAutomatico.GetName( cToken, "Fachada" );
								cArea.SetNombre( cToken.GetString() );
								m_ListaAreas.Inserta( cArea );
							} else {
								cArea = null;
							}
						}
					} else {
						result = 1;
					}
				}
			} else {
				result = 0;
			}
		}
		return result;
	}

	/// <summary>
	/// Follows Init_Fachadas, except that the wall is inserted before its Init runs and the area
	/// takes the wall's own name.
	/// </summary>
	private int Init_ParedesGolpeables( CMsb pMsbListaParedesGolpeables_Mis ) {
		int result = 1;
		CToken pToken = new CToken();
		if( pMsbListaParedesGolpeables_Mis != null ) {
			uint numParedesGolpeables = (uint)pMsbListaParedesGolpeables_Mis.GetNumIndexed();
			if( numParedesGolpeables > 0u ) {
				result = 0;
				for( uint iPared = 0u; result == 0 && iPared < numParedesGolpeables; iPared += 1u ) {
					CMsb cmsb = pMsbListaParedesGolpeables_Mis.GetByIndex( (int)iPared );
					if( cmsb != null ) {
						CParedGolpeable cparedGolpeable = new CParedGolpeable();
						if( cparedGolpeable == null || !m_ListaParedesGolpeables.Inserta( cparedGolpeable ) || cparedGolpeable.Init( cmsb ) == 1 ) {
							cparedGolpeable = null;
							result = 1;
						} else {
							CArea area = RegistroArea.CreaArea( "ParedGolpeable" );
							if( area != null && ( (CAreaParedGolpeable)area ).Init( cparedGolpeable ) == 0 ) {
								area.SetNombre( cparedGolpeable.GetName() );
								m_ListaAreas.Inserta( area );
							} else {
								area = null;
							}
						}
					} else {
						result = 1;
					}
				}
			} else {
				result = 0;
			}
		}
		return result;
	}

	/// <summary>
	/// Stops after a detector's Init returns 1. Only detectors whose Init returns 0 are appended.
	/// Any other nonzero value skips that detector, and the next Init overwrites the value. The
	/// returned value is the last Init result, or 0 for null or empty data.
	/// </summary>
	private int Init_DetectoresExplosion( CMsb _pData ) {
		int i = 0;
		if( _pData != null ) {
			int numDetectores = _pData.GetNumIndexed();
			int j = 0;
			while( i != 1 && j < numDetectores ) {
				CDetectorExpl cdetectorExpl = new CDetectorExpl();
				i = cdetectorExpl.Init( _pData.GetByIndex( j ) );
				if( i == 0 ) {
					m_DetectoresExplosion.InsUltimo( cdetectorExpl );
				} else {
					cdetectorExpl = null;
				}

				j++;
			}
		}
		return i;
	}

	/// <summary>
	/// Same loop as Init_DetectoresExplosion, for street lamps.
	/// </summary>
	private int Init_Farolas( CMsb _pData ) {
		int i = 0;
		if( _pData != null ) {
			int numFarolas = _pData.GetNumIndexed();
			int j = 0;
			while( i != 1 && j < numFarolas ) {
				CFarola cfarola = new CFarola();
				i = cfarola.Init( _pData.GetByIndex( j ) );
				if( i == 0 ) {
					m_Farolas.InsUltimo( cfarola );
				} else {
					cfarola = null;
				}

				j++;
			}
		}
		return i;
	}

	/// <summary>
	/// Stops at the first entry for which CreaChuminada_FromScript returns 1, and returns the last
	/// result it got.
	/// </summary>
	private int Init_Chuminadas( CMsb _pChuminadas ) {
		int i = 0;
		if( _pChuminadas != null ) {
			int numChuminadas = _pChuminadas.GetNumIndexed();
			int j = 0;
			while( i != 1 && j < numChuminadas ) {
				CMsb _pData = _pChuminadas.GetByIndex( j );
				i = CreaChuminada_FromScript( _pData );
				j++;
			}
		}
		return i;
	}

	/// <summary>
	/// Maps TONO_HUELLAS to 1 (TONO_NEGRO), 2 (TONO_GRIS), 3 (TONO_AZUL) or 4 (TONO_AZULADO). An
	/// empty or unknown tone gives 0. A null node leaves m_iTonoHuellas as it was. The method
	/// always returns 0.
	/// </summary>
	private int Init_Huellas( CMsb _pHuellas ) {
		if( _pHuellas != null ) {
			m_iTonoHuellas = 0;
			string tono = _pHuellas.FindKeyedStr( "TONO_HUELLAS", "" );
			if( tono.Length > 0 ) {
				if( Base.strcmp( tono, "TONO_NEGRO" ) == 0 ) {
					m_iTonoHuellas = 1;
				} else if( Base.strcmp( tono, "TONO_GRIS" ) == 0 ) {
					m_iTonoHuellas = 2;
				} else if( Base.strcmp( tono, "TONO_AZUL" ) == 0 ) {
					m_iTonoHuellas = 3;
				} else if( Base.strcmp( tono, "TONO_AZULADO" ) == 0 ) {
					m_iTonoHuellas = 4;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Runs three phases in order, each only when the one before it returned 0: read the headers,
	/// create the zones in their maps, then mark sectors. With no zones the array stays null and
	/// the loops run zero times. The insert phase still checks every map.
	/// </summary>
	private int Init_ZonasFlotantes( CMsb pMsb ) {
		int result = 0;
		TDatInitZonaFlotante[] datosZonas = null;
		uint numZonas = (uint)pMsb.GetNumIndexed();
		if( numZonas > 0u ) {
			datosZonas = Arrays.NewArray<TDatInitZonaFlotante>( numZonas );
		}

		result = Init_ZonasFlotantes_LeerDatosCabecera( pMsb, datosZonas, numZonas );
		if( result == 0 ) {
			result = Init_ZonasFlotantes_InsertarEnEscenarios( pMsb, datosZonas, numZonas );
		}

		if( result == 0 ) {
			result = Init_ZonasFlotantes_MarcarSectores( pMsb, datosZonas, numZonas );
		}

		datosZonas = null;
		return result;
	}

	/// <summary>
	/// NOMBRE and ESCENARIO are required. A missing one sets the result to 1, but every zone is
	/// still read. Once the result is 1, the scenario-name lookup is skipped for the remaining
	/// zones. A name that resolves to -1 also fails.
	/// </summary>
	private int Init_ZonasFlotantes_LeerDatosCabecera( CMsb pMsb, TDatInitZonaFlotante[] paZonas, uint uCantZonas ) {
		int result = 0;
		uint iZona = 0u;
		while( iZona < uCantZonas ) {
			TDatInitZonaFlotante tDatInitZonaFlotante = paZonas[(int)iZona];
			int errorClave = 0;
			CMsb msbZona = pMsb.GetByIndex( (int)iZona );
			tDatInitZonaFlotante.szZona = msbZona.FindKeyedStr_OBL( "NOMBRE", ref errorClave );
			if( errorClave == 1 && result == 0 ) {
				result = 1;
			}
			string szNomEscenario = msbZona.FindKeyedStr_OBL( "ESCENARIO", ref errorClave );
			if( errorClave == 1 && result == 0 ) {
				result = 1;
			}
			tDatInitZonaFlotante.bTodoElEscenario = msbZona.FindKeyedBool( "TODO_EL_ESCENARIO", false );
			if( result == 0 ) {
				tDatInitZonaFlotante.iEsc = Globals.g_pMundo.GetGestorEscenarios().GetIdEscenarioMundoVisualByName( szNomEscenario );
				if( tDatInitZonaFlotante.iEsc == -1 ) {
					result = 1;
				}
			}
			iZona += 1u;
		}
		return result;
	}

	/// <summary>
	/// First counts, per map, the zones not yet found there and grows each map's zone count once by
	/// that number. For example, two new zones on map 0 give IncrementaCantZonas(2). It then
	/// creates the zones, and fails if any map reports zones left uninitialised.
	/// </summary>
	private int Init_ZonasFlotantes_InsertarEnEscenarios( CMsb pMsb, TDatInitZonaFlotante[] paZonas, uint uCantZonas ) {
		int result = 0;
		int numEscenariosMundoVisual = Globals.g_pMundo.GetGestorEscenarios().GetNumEscenariosMundoVisual();
		uint[] zonasNuevasPorEscenario = new uint[numEscenariosMundoVisual];
		int iMapa = 0;
		while( iMapa < numEscenariosMundoVisual ) {
			zonasNuevasPorEscenario[iMapa] = 0u;
			iMapa++;
		}
		uint iZona = 0u;
		while( iZona < uCantZonas ) {
			TDatInitZonaFlotante tDatInitZonaFlotante = paZonas[(int)iZona];
			if( Globals.g_pMundo.GetMundoSectores().GetMapa( tDatInitZonaFlotante.iEsc ).GetZona( tDatInitZonaFlotante.szZona ) == null ) {
				zonasNuevasPorEscenario[tDatInitZonaFlotante.iEsc] += 1u;
			}
			iZona += 1u;
		}
		iMapa = 0;
		while( iMapa < numEscenariosMundoVisual ) {
			if( zonasNuevasPorEscenario[iMapa] > 0u ) {
				Globals.g_pMundo.GetMundoSectores().GetMapa( iMapa ).IncrementaCantZonas( zonasNuevasPorEscenario[iMapa] );
			}
			iMapa++;
		}
		iZona = 0u;
		while( iZona < uCantZonas ) {
			TDatInitZonaFlotante tDatInitZonaFlotante2 = paZonas[(int)iZona];
			// GetZona is checked again here, so an entry is initialised only while its zone is
			// still not found in that map.
			if( Globals.g_pMundo.GetMundoSectores().GetMapa( tDatInitZonaFlotante2.iEsc ).GetZona( tDatInitZonaFlotante2.szZona ) == null ) {
				Globals.g_pMundo.GetMundoSectores().GetMapa( tDatInitZonaFlotante2.iEsc ).InitNuevaZona( tDatInitZonaFlotante2.szZona );
			}
			iZona += 1u;
		}
		iMapa = 0;
		while( iMapa < numEscenariosMundoVisual ) {
			if( !Globals.g_pMundo.GetMundoSectores().GetMapa( iMapa ).EstanTodasLasZonasInicializadas() ) {
				result = 1;
			}
			iMapa++;
		}
		zonasNuevasPorEscenario = null;
		return result;
	}

	/// <summary>
	/// A zone covering the whole scenario takes every sector. Otherwise it needs LISTA_POLYS with
	/// at least one polygon, and each polygon is a list of [x, y] vertices. A zone missing its
	/// polygons sets the result to 1, but the remaining zones are still marked.
	/// </summary>
	private int Init_ZonasFlotantes_MarcarSectores( CMsb pMsb, TDatInitZonaFlotante[] paZonas, uint uCantZonas ) {
		int result = 0;
		for( uint iZona = 0u; iZona < uCantZonas; iZona += 1u ) {
			TDatInitZonaFlotante tDatInitZonaFlotante = paZonas[(int)iZona];
			int sinPoligonos = 0;
			if( !tDatInitZonaFlotante.bTodoElEscenario ) {
				CMsb cmsb = pMsb.GetByIndex( (int)iZona ).FindKey( "LISTA_POLYS" );
				if( cmsb == null || cmsb.GetNumIndexed() < 1 ) {
					result = 1;
					sinPoligonos = 1;
				}

				if( sinPoligonos == 0 ) {
					uint numPolys = (uint)cmsb.GetNumIndexed();
					for( uint iPoly = 0u; iPoly < numPolys; iPoly += 1u ) {
						CMsb cmsb2 = cmsb.GetByIndex( (int)iPoly );
						uint numVertices = (uint)cmsb2.GetNumIndexed();
						CPolygonRegion2 cpolygonRegion = new CPolygonRegion2();
						cpolygonRegion.Init( numVertices );
						for( uint iVertice = 0u; iVertice < numVertices; iVertice += 1u ) {
							float x = cmsb2.GetByIndex( (int)iVertice ).GetByIndex( 0 ).GetFloat();
							float y = cmsb2.GetByIndex( (int)iVertice ).GetByIndex( 1 ).GetFloat();
							cpolygonRegion.SetVertex( iVertice, new TVector2( x, y ) );
						}
						// Normals are computed after every vertex is set and before the polygon is
						// used to pick sectors.
						cpolygonRegion.CalcNormals();
						Globals.g_pMundo.GetMundoSectores().GetMapa( tDatInitZonaFlotante.iEsc ).SetSectoresEnZonaSiEstanEnPoly( tDatInitZonaFlotante.szZona, cpolygonRegion );
					}
				}
			} else {
				Globals.g_pMundo.GetMundoSectores().GetMapa( tDatInitZonaFlotante.iEsc ).SetTodosLosSectoresEnZona( tDatInitZonaFlotante.szZona );
			}
		}
		return result;
	}

	/// <summary>
	/// Both fields are reset first, so a null or empty node leaves zero exit points and a null
	/// array. The method always returns 0.
	/// </summary>
	private int Init_ExitPoints( CMsb pMsb ) {
		int result = 0;
		m_uCantExitPoints = 0u;
		m_paExitPoints = null;
		if( pMsb != null && pMsb.GetNumIndexed() > 0 ) {
			m_uCantExitPoints = (uint)pMsb.GetNumIndexed();
			m_paExitPoints = Arrays.NewArray<TDescriptorPosicion>( m_uCantExitPoints );
			for( uint iExitPoint = 0u; iExitPoint < m_uCantExitPoints; iExitPoint += 1u ) {
				TDescriptorPosicion.Init_DPos( pMsb.GetByIndex( (int)iExitPoint ), m_paExitPoints[(int)iExitPoint], true, " EXIT POINTS ", true );
			}
		}
		return result;
	}

	/// <summary>
	/// Returns false when there is no SOLOENDIFICULTAD key or its list is empty. Otherwise it
	/// returns true unless one listed name matches the current difficulty. For example, a list of
	/// two names where the second one matches returns false.
	/// </summary>
	private bool Init_HayQueIgnorarBichoPorDificultad( CMsb _pMsb ) {
		bool ignorar = false;
		CMsb cmsb = _pMsb.FindKey( "SOLOENDIFICULTAD" );
		if( cmsb != null ) {
			ignorar = cmsb.GetNumIndexed() > 0;
			// The loop ends as soon as ignorar becomes false, because it is part of the loop
			// condition.
			for( int i = 0; ( i < cmsb.GetNumIndexed() ) & ignorar; i++ ) {
				if( Dificultad.GetNivelDificultadPorNombre( cmsb.GetByIndex( i ).GetStr() ) == Dificultad.GetNivelDificultadActual() ) {
					ignorar = false;
				}
			}
		}
		return ignorar;
	}

	/// <summary>
	/// A null node gives 0 and creates no manager. Otherwise the manager's Init result is returned.
	/// </summary>
	private int Init_GestorCarceles( CMsb pMsb ) {
		int result = 0;
		if( pMsb != null ) {
			m_pGestorCarceles = new CGestorCarceles();
			if( m_pGestorCarceles != null ) {
				result = m_pGestorCarceles.Init( pMsb );
			}
		}
		return result;
	}

	/// <summary>
	/// The old manager is dropped first, so a missing PUNTOS_HUIDA_DISIMULO key leaves it null and
	/// still returns 0.
	/// </summary>
	private int Init_GestorPuntosHuidaDisimulo( CMsb pMsb ) {
		int result = 0;
		if( m_pGestorPuntosHuidaDisimulo != null ) {
			m_pGestorPuntosHuidaDisimulo = null;
		}
		if( pMsb != null ) {
			CMsb cmsb = pMsb.FindKey( "PUNTOS_HUIDA_DISIMULO" );
			if( cmsb != null ) {
				m_pGestorPuntosHuidaDisimulo = new CGestorPuntosHuidaDisimulo();
				if( m_pGestorPuntosHuidaDisimulo != null ) {
					result = m_pGestorPuntosHuidaDisimulo.Init( cmsb );
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Unlike Init_GestorPuntosHuidaDisimulo, an existing manager is kept when the key is missing.
	/// </summary>
	private int Init_GestorPuntosHuidaDentroDelMapa( CMsb pMsb ) {
		int result = 0;
		if( pMsb != null ) {
			CMsb cmsb = pMsb.FindKey( "GESTOR_PUNTOS_HUIDA_DENTRO_DEL_MAPA" );
			if( cmsb != null ) {
				m_pGestorPuntosHuidaDentroDelMapa = new CGestorPuntosHuidaDentroDelMapa();
				if( m_pGestorPuntosHuidaDentroDelMapa != null ) {
					result = m_pGestorPuntosHuidaDentroDelMapa.Init( cmsb );
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Creates one climbable-wall area for each scalable wall whose own sector has a greater
	/// identifier than the sector on its other side. So of two walls that link the same pair of
	/// sectors in opposite directions, only one makes an area. Area creation failures are dropped,
	/// and the result is always 0.
	/// </summary>
	private int CalculaAreasMuros() {
		int result = 0;
		if( m_pMundoSectores != null ) {
			for( uint iMapa = 0u; iMapa < m_pMundoSectores.GetNumMapas(); iMapa += 1u ) {
				CMapa mapa = m_pMundoSectores.GetMapa( iMapa );
				if( mapa != null ) {
					TSector[] sectores = mapa.GetSectores();
					uint numSectores = mapa.GetNumSectores();
					if( sectores != null ) {
						for( uint iSector = 0u; iSector < numSectores; iSector += 1u ) {
							TSector tsector = sectores[(int)iSector];
							uint numParedes = tsector.GetNumParedes();
							uint iPared = 0u;
							while( iPared < numParedes ) {
								TPared pared = tsector.GetPared( iPared );
								if( pared != null && pared.EsEscalable() && pared.pSector.GetIdentificador() > pared.GetOtroSector().GetIdentificador() ) {
									CArea cArea = RegistroArea.CreaArea( "MuroEscalable" );
									if( cArea != null && ( (CAreaMuroEscalable)cArea ).Init( (int)iMapa, pared ) == 0 ) {
										CToken cToken = new CToken();
										m_pCreadorNombresAutomatico.GetName( cToken, "MUROESCALABLE" );
										cArea.SetNombre( cToken.GetString() );
										m_ListaAreas.Inserta( cArea );
									} else {
										cArea = null;
									}
								}
								iPared += 1u;
							}
						}
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Builds jump connectivity for the fence creatures of each visual scenario, using the shared
	/// m_bicho_Iter. The first nonzero result from CreaConectividadesSaltoValla stops the loop, but
	/// the method still returns 0.
	/// </summary>
	private int ProcesaVallas() {
		int result = 0;
		CGestorEscenarios gestorEscenarios = Globals.g_pMundo.GetGestorEscenarios();
		if( gestorEscenarios != null ) {
			for( int iEscenario = 0; iEscenario < gestorEscenarios.GetNumEscenariosMundoVisual() && result == 0; iEscenario++ ) {
				CDescEscenario descEscenario = gestorEscenarios.GetDescEscenario( iEscenario );
				if( descEscenario != null ) {
					m_bicho_Iter.Set( descEscenario.GetListaBichosValla(), true );
					while( !m_bicho_Iter.IsAtEnd && result == 0 ) {
						CBicho cbicho = (CBicho)m_bicho_Iter;
						if( result == 0 ) {
							result = CreaConectividadesSaltoValla( cbicho );
						}
						m_bicho_Iter++;
					}
					m_bicho_Iter.End();
				}
			}
		}
		return 0;
	}
}
