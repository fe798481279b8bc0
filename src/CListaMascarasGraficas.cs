/// <summary>
/// Holds a capacity-bounded list of graphic masks and builds subsets of it for a rectangle. The
/// first subset reuses a shared static list backed by a 200-slot static array, and
/// s_bUsandoListaEstatica marks that array as taken. Later subsets allocate their own storage. Each
/// subset clips its masks with InicioRaster once it is filled.
/// </summary>
public class CListaMascarasGraficas : CContenedorMascarasGraficas
{
	private enum AnonymousEnum
	{
		ERR_DEMASIDAS_MASCARAS = 2
	}

	private static CListaMascarasGraficas s_ListaStatic = new CListaMascarasGraficas();

	private static CMascaraGrafica[] s_papMascaras = new CMascaraGrafica[200];

	private static bool s_bUsandoListaEstatica = false;

	private uint m_uNumMascarasTotal;

	private uint m_uFinal;

	private CMascaraGrafica[] m_papMascaras;

	public CListaMascarasGraficas()
	{
	}

	public int Init(uint uMascarasIniciales, bool bEsSubConjunto = false)
	{
		Init();
		if (IsOk())
		{
			m_uFinal = 0u;
			m_papMascaras = null;
			// A full list, or a subset built while the static array is taken, gets its own array
			// of exactly uMascarasIniciales entries; a size of zero leaves m_papMascaras null.
			if (!bEsSubConjunto || s_bUsandoListaEstatica)
			{
				m_uNumMascarasTotal = uMascarasIniciales;
				if (m_uNumMascarasTotal != 0)
				{
					m_papMascaras = new CMascaraGrafica[m_uNumMascarasTotal];
					if (m_papMascaras != null)
					{
						m_uNumMascarasTotal = uMascarasIniciales;
					}
					else
					{
						End();
					}
				}
			}
			else
			{
				// The requested size is ignored here, so a borrowed subset always has 200 slots.
				m_uNumMascarasTotal = 200u;
				m_papMascaras = s_papMascaras;
				s_bUsandoListaEstatica = true;
			}
		}
		if (!IsOk())
		{
			return 1;
		}
		return 0;
	}

	public override void End()
	{
		if (IsOk())
		{
			m_uFinal = 0u;
			m_uNumMascarasTotal = 0u;
			if (m_papMascaras == s_papMascaras)
			{
				s_bUsandoListaEstatica = false;
				m_papMascaras = null;
			}
			else
			{
				m_papMascaras = null;
			}
			base.End();
		}
	}

	public virtual void Clear()
	{
		if (IsOk())
		{
			m_uFinal = 0u;
		}
	}

	public override int InicioRaster(TRect rRect)
	{
		int result = 0;
		// Stops at the first mask that returns a nonzero code.
		for (uint i = 0u; i < m_uFinal && result == 0; i++)
		{
			result = m_papMascaras[i].InicioRaster(i, rRect);
		}
		return result;
	}

	public override int GetMascara(int iLinea, int iSkip, int iAncho, byte[] _pBuffer, int iDetailG = 0)
	{
		return 0;
	}

	public override int GetMascaraOversampled(int iLinea, int iSkip, int iAncho, byte[] pBuffer, float fOversamplingZBuffer = 1f)
	{
		return GetMascara(iLinea, iSkip, iAncho, pBuffer);
	}

	public override TTipoContenedor GetTipoContenedor()
	{
		return TTipoContenedor.MASCARAS_GRAFICAS;
	}

	public int AddMascara(CMascaraGrafica pMascara)
	{
		int result = 0;
		// Inactive masks are rejected the same way as overflow: both return 2
		// (ERR_DEMASIDAS_MASCARAS) and the mask is dropped.
		if (m_uFinal < m_uNumMascarasTotal && pMascara.IsActiva())
		{
			m_papMascaras[m_uFinal] = pMascara;
			m_uFinal++;
		}
		else
		{
			Globals.g_pPreferencias.GetAvisaLimiteDeMascarasSobrepasado();
			result = 2;
		}
		return result;
	}

	public bool HayMascaras()
	{
		return IsOk() && m_uFinal != 0;
	}

	public override CContenedorMascarasGraficas CrearSubConjuntoMascaras(TRect rect, uint uZ = 0u)
	{
		int result = 0;
		CListaMascarasGraficas cListaMascarasGraficas;
		// The static list is used only while the static array is free, and its Init then borrows
		// that array. Such a subset holds at most 200 masks, and further intersecting masks are
		// dropped because the loop never changes result.
		if (s_bUsandoListaEstatica)
		{
			cListaMascarasGraficas = new CListaMascarasGraficas();
		}
		else
		{
			cListaMascarasGraficas = s_ListaStatic;
		}
		cListaMascarasGraficas.Init(m_uFinal, bEsSubConjunto: true);
		for (uint i = 0u; i < m_uFinal && result == 0; i++)
		{
			if (GlobalMembers.Intersect(m_papMascaras[i].GetRegEnMapa(), rect))
			{
				cListaMascarasGraficas.AddMascara(m_papMascaras[i]);
			}
		}
		cListaMascarasGraficas.m_iDetalleBase = m_iDetalleBase;
		cListaMascarasGraficas.InicioRaster(rect);
		return cListaMascarasGraficas;
	}

	public override void EliminarSubConjuntoMascaras(CContenedorMascarasGraficas pListaMascaras)
	{
		// For a separately allocated list only the local parameter is cleared. The static list is
		// ended instead, which frees the static array for the next subset.
		if (pListaMascaras != s_ListaStatic)
		{
			pListaMascaras = null;
		}
		else
		{
			s_ListaStatic.End();
		}
	}

	public void ClipeaListaMascaras(CListaMascarasGraficas pListaMascaras, TRect Rect, uint uZ = 0u)
	{
		int result = 0;
		// Clear keeps the capacity, so the caller's list must be large enough for every
		// intersecting mask.
		pListaMascaras.Clear();
		for (uint i = 0u; i < m_uFinal && result == 0; i++)
		{
			if (GlobalMembers.Intersect(m_papMascaras[i].GetRegEnMapa(), Rect))
			{
				pListaMascaras.AddMascara(m_papMascaras[i]);
			}
		}
		pListaMascaras.m_iDetalleBase = m_iDetalleBase;
		pListaMascaras.InicioRaster(Rect);
	}
}
