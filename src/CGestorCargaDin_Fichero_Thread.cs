/// <summary>
/// Registers scenarios by opening each file, checking its header and loading every view and zoom
/// entry into an in-memory CVirtualEscenario. Lookups are then answered by linear search over the
/// registered list. RegistraEscenario builds a TEscenarioCargaDin through InitEscenarioCargaDin and
/// appends it only on success. GetEscenario and GetEscenarioCargaDin walk the list with one shared
/// iterator field. End closes every file, ends every scenario and removes the entries.
/// RegistraVisor appends viewers to a separate list.
/// </summary>
public class CGestorCargaDin_Fichero_Thread : CGestorCargaDin
{
	/// <summary>
	/// Queue slot holding only a load destination; Init allocates m_uMaximosEnCola of them, each
	/// starting null.
	/// </summary>
	private class TEntradaDeCarga
	{
		public object pDestCarga;
	}

	private uint m_uMaximosEnCola;

	private TEntradaDeCarga[] m_paColaDeCarga;

	/// <summary>
	/// End and both lookups share this iterator: each sets it to the list head and ends it
	/// afterwards, so one walk must finish before another starts.
	/// </summary>
	private CLinkedListPtrIterator<TEscenarioCargaDin> m_TEscenarioCargaDin_Iter = new CLinkedListPtrIterator<TEscenarioCargaDin>();

	public CGestorCargaDin_Fichero_Thread()
	{
	}

	/// <summary>
	/// The base Init calls End again, which reaches this override with nothing left to release. A
	/// null queue array ends the manager and returns false.
	/// </summary>
	public bool Init(uint uMaximosEnCola)
	{
		End();
		Init();
		if (IsOk())
		{
			bool bOk = true;
			m_uMaximosEnCola = uMaximosEnCola;
			m_paColaDeCarga = Arrays.NewArray<TEntradaDeCarga>(m_uMaximosEnCola);
			if (m_paColaDeCarga != null)
			{
				for (uint uEntrada = 0u; uEntrada < m_uMaximosEnCola; uEntrada++)
				{
					m_paColaDeCarga[uEntrada].pDestCarga = null;
				}
			}
			else
			{
				bOk = false;
			}
			if (!bOk)
			{
				End();
			}
		}
		return IsOk();
	}

	public override void End()
	{
		if (IsOk())
		{
			m_paColaDeCarga = null;
			m_TEscenarioCargaDin_Iter.Set(m_ListaEscenarios, _bFF: true);
			while (!m_TEscenarioCargaDin_Iter.IsAtEnd)
			{
				TEscenarioCargaDin tEscenarioCargaDin = (TEscenarioCargaDin)m_TEscenarioCargaDin_Iter;
				tEscenarioCargaDin.fFichero.End();
				tEscenarioCargaDin.fFichero = null;
				tEscenarioCargaDin.pEscenario.End();
				tEscenarioCargaDin.pEscenario = null;
				m_TEscenarioCargaDin_Iter.BorraAct();
			}
			m_TEscenarioCargaDin_Iter.End();
			base.End();
		}
	}

	public override bool UsarCache()
	{
		return true;
	}

	/// <summary>
	/// A scenario whose file fails to open or validate is not added. Duplicate numbers are appended
	/// too, and the lookups return the first match from the head.
	/// </summary>
	public override bool RegistraEscenario(uint uEscenario, string pszFichero)
	{
		bool result = false;
		if (IsOk())
		{
			TEscenarioCargaDin pECD = new TEscenarioCargaDin();
			if (InitEscenarioCargaDin(uEscenario, pszFichero, pECD))
			{
				result = m_ListaEscenarios.InsUltimo(pECD);
			}
		}
		return result;
	}

	public override bool RegistraVisor(CVisorYUV pVisor)
	{
		bool result = true;
		if (pVisor != null && IsOk())
		{
			result = m_ListaVisores.InsUltimo(pVisor);
		}
		else
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Reports only whether both manager and viewer are valid; no load is cancelled here.
	/// </summary>
	public override bool InvalidaCargasVisor(CVisorYUV pVisor)
	{
		return IsOk() && pVisor != null;
	}

	public override bool EjecutaCargaVisores(uint uLimite = 0)
	{
		bool result = true;
		if (IsOk())
		{
			m_ListaVisores.Init();
		}
		else
		{
			result = false;
		}
		return result;
	}

	public override CVirtualEscenario GetEscenario(uint uEscenario)
	{
		CVirtualEscenario result = null;
		if (IsOk())
		{
			m_TEscenarioCargaDin_Iter.Set(m_ListaEscenarios, _bFF: true);
			while (!m_TEscenarioCargaDin_Iter.IsAtEnd && result == null)
			{
				TEscenarioCargaDin tEscenarioCargaDin = (TEscenarioCargaDin)m_TEscenarioCargaDin_Iter;
				if (tEscenarioCargaDin.uEscenario == uEscenario)
				{
					result = tEscenarioCargaDin.pEscenario;
				}
				m_TEscenarioCargaDin_Iter++;
			}
			m_TEscenarioCargaDin_Iter.End();
		}
		return result;
	}

	public override TEscenarioCargaDin GetEscenarioCargaDin(uint uEscenario)
	{
		TEscenarioCargaDin result = null;
		if (IsOk())
		{
			m_TEscenarioCargaDin_Iter.Set(m_ListaEscenarios, _bFF: true);
			while (!m_TEscenarioCargaDin_Iter.IsAtEnd && result == null)
			{
				TEscenarioCargaDin tEscenarioCargaDin = (TEscenarioCargaDin)m_TEscenarioCargaDin_Iter;
				if (tEscenarioCargaDin.uEscenario == uEscenario)
				{
					result = tEscenarioCargaDin;
				}
				m_TEscenarioCargaDin_Iter++;
			}
			m_TEscenarioCargaDin_Iter.End();
		}
		return result;
	}

	/// <summary>
	/// The int scenario number is cast to uint for the lookup; unknown scenarios are ignored.
	/// </summary>
	public override void RealizaCambiosBloquesYUV(int iEscenario, uint idCambio)
	{
		CVirtualEscenario escenario = GetEscenario((uint)iEscenario);
		if (escenario != null)
		{
			escenario.RealizaCambiosBloquesYUV(iEscenario, idCambio);
		}
	}

	/// <summary>
	/// Reads, in order, the main header, the scenario references and the decompression palettes. It
	/// then seeks to the scenario position and reads the view and zoom counts, a table of bitmap
	/// offsets and each bitmap. The result is false when the file fails to open or the id or
	/// version is not accepted. It is also false when the file holds other than one scenario,
	/// either count is zero, or the grid cannot be built.
	/// </summary>
	private bool InitEscenarioCargaDin(uint uEscenario, string pszFichero, TEscenarioCargaDin pECD)
	{
		bool bOk = true;
		pECD.uEscenario = uEscenario;
		pECD.fFichero = Globals.g_pSistemaFicheros.Open(pszFichero, CSistemaFicheros.TTipoOpen.READ, true);
		if (pECD.fFichero == null)
		{
			return false;
		}
		// Every later seek adds this offset, so stored positions are relative to where Tell
		// pointed right after opening.
		pECD.m_baseOffset = pECD.fFichero.Tell();
		THeader_Y64 tHeader_Y = new THeader_Y64();
		tHeader_Y.LoadFrom(pECD.fFichero);
		if (bOk)
		{
			if (tHeader_Y.uIdFichero != Base.STR2FLI('E', 'D', 'C', 'F'))
			{
				bOk = false;
			}
			else if (tHeader_Y.uVersion != 65536 && tHeader_Y.uVersion != 131072)
			{
				bOk = false;
			}
			else if (tHeader_Y.uNumEscenarios != 1)
			{
				pECD.pEscenario = null;
				bOk = false;
			}
			else
			{
				pECD.pEscenario = new CVirtualEscenario();
			}
		}
		if (bOk)
		{
			pECD.RefEscenario.LoadFrom(pECD.fFichero);
		}
		if (bOk)
		{
			// Read to advance the file past the palettes.
			TPaletasDescompresionYUV_Y64 tPaletasDescompresionYUV_Y = new TPaletasDescompresionYUV_Y64();
			tPaletasDescompresionYUV_Y.LoadFrom(pECD.fFichero);
		}
		if (bOk && pECD.pEscenario != null)
		{
			uint uNumVistas = 0u;
			uint uNumZooms = 0u;
			pECD.fFichero.Seek(pECD.m_baseOffset + (int)pECD.RefEscenario.uPosicionEnFichero, CFichero.TTipoSeek.SET);
			uNumVistas = pECD.fFichero.ReadUint();
			uNumZooms = pECD.fFichero.ReadUint();
			if (uNumVistas != 0 && uNumZooms != 0 && pECD.pEscenario.Init(uNumVistas, uNumZooms))
			{
				// Offsets go into a ten-by-ten table indexed [view][zoom].
				uint[][] offsetsBitmaps = Arrays.NewArray<uint>(10, 10);
				for (uint uVistaFichero = 0u; uVistaFichero < uNumVistas & bOk; uVistaFichero++)
				{
					uint uVista;
					// With exactly five views, file views 0, 1, 2, 3 and 4 map to views 4, 0, 1, 2
					// and 3. The second pass repeats this mapping so that offsets and bitmaps line
					// up.
					if (uNumVistas == 5)
					{
						uVista = ((uVistaFichero != 0) ? (uVistaFichero - 1) : 4);
					}
					else
					{
						uVista = uVistaFichero;
					}
					for (uint uZoom = 0u; uZoom < uNumZooms && bOk; uZoom++)
					{
						offsetsBitmaps[uVista][uZoom] = pECD.fFichero.ReadUint();
					}
				}
				for (uint uVistaFichero = 0u; uVistaFichero < uNumVistas && bOk; uVistaFichero++)
				{
					uint uVista;
					if (uNumVistas == 5)
					{
						uVista = ((uVistaFichero != 0) ? (uVistaFichero - 1) : 4);
					}
					else
					{
						uVista = uVistaFichero;
					}
					for (uint uZoom = 0u; uZoom < uNumZooms && bOk; uZoom++)
					{
						THeaderBitmapYUV_Y64_VER_2_0 tHeaderBitmapYUV_Y64_VER_2_ = new THeaderBitmapYUV_Y64_VER_2_0();
						tHeaderBitmapYUV_Y64_VER_2_.uNumBloquesCambio = 0u;
						// uNumBloquesCambio is reset to 0 first, so it stays 0 unless a header
						// read sets it; version 65536 reads only the first header part.
						pECD.fFichero.Seek(pECD.m_baseOffset + (int)offsetsBitmaps[uVista][uZoom], CFichero.TTipoSeek.SET);
						tHeaderBitmapYUV_Y64_VER_2_.LoadFrom1(pECD.fFichero);
						if (tHeader_Y.uVersion != 65536)
						{
							tHeaderBitmapYUV_Y64_VER_2_.LoadFrom2(pECD.fFichero);
						}
						CVirtualEscenario.TLinkVirtualBitmapYUV linkVBitmap = pECD.pEscenario.GetLinkVBitmap(uVista, uZoom);
						CVirtualBitmapYUV pBitmapYUV = linkVBitmap.pBitmapYUV;
						linkVBitmap.uNivelZoom = tHeaderBitmapYUV_Y64_VER_2_.uNivelZoom;
						linkVBitmap.uNumBloques = tHeaderBitmapYUV_Y64_VER_2_.uNumBloques;
						// If bitmap initialisation fails, this entry's data is skipped without
						// failing the scenario; the link keeps its level and block count.
						if (pBitmapYUV != null && pBitmapYUV.Init(tHeaderBitmapYUV_Y64_VER_2_.uAnchoPixels, tHeaderBitmapYUV_Y64_VER_2_.uAltoPixels, tHeaderBitmapYUV_Y64_VER_2_.uNumBloquesCambio))
						{
							for (uint uFila = 0u; uFila < pBitmapYUV.GetAltoBloques() && bOk; uFila++)
							{
								for (uint uColumna = 0u; uColumna < pBitmapYUV.GetAnchoBloques() && bOk; uColumna++)
								{
									// Indices are stored row by row, one 16-bit value per cell: a
									// 130 by 70 pixel bitmap reads 3 x 2 = 6 values.
									ushort uIdx = pECD.fFichero.ReadUshort();
									pBitmapYUV.SetBlockIndex(uColumna, uFila, uIdx);
								}
							}
							// Change records follow the grid, each stored in its own slot of the
							// bitmap's change table.
							for (uint uCambio = 0u; uCambio < tHeaderBitmapYUV_Y64_VER_2_.uNumBloquesCambio; uCambio++)
							{
								TInfoCambioBloqueYUV tInfoCambioBloqueYUV = new TInfoCambioBloqueYUV();
								tInfoCambioBloqueYUV.LoadFrom(pECD.fFichero);
								pBitmapYUV.SetBlockIndexCambios(uCambio, tInfoCambioBloqueYUV.idCambio, tInfoCambioBloqueYUV.uX, tInfoCambioBloqueYUV.uY, tInfoCambioBloqueYUV.uIdx);
							}
							// Records where this bitmap's data ends, relative to the base offset.
							linkVBitmap.uIdentificadorBloques = (uint)(pECD.fFichero.Tell() - pECD.m_baseOffset);
						}
					}
				}
			}
			else
			{
				bOk = false;
			}
		}
		return bOk;
	}
}
