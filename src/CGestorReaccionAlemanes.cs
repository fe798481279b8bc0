/*
 * Coordinates how creatures react to a heard shot or wall knock so that only a limited number
 * respond. CGestorReaccionAlemanes keeps a set of CPizarra boards, one per event in progress.
 * Registra puts a creature on the board whose event matches, or on a free or new board, and
 * returns a TRegID handle. Each Run, every board marks its nearest registered creatures
 * AEV_ATENDER and the rest AEV_IGNORAR, and creatures read their mark with DimeAccion. DesRegistra
 * frees the creature's slot, and a board left empty is cleared for reuse.
 */
using UnityEngine;

/// <summary>
/// Describes one event: its type, the tick it happened on, its position, a creature, and a sound
/// log id with its entry.
/// </summary>
public class TDescriptorEvento
{
	public TDescriptorEvento.ETipoEv m_TipoEv;

	public int m_nTick;

	public TDescriptorPosicion m_DescPos = new TDescriptorPosicion();

	public CBicho m_pBicho;

	public uint m_uSonLogID;

	public TMiTSonLog m_SonLog = new TMiTSonLog();

	public void Clear()
	{
		this.m_TipoEv = TDescriptorEvento.ETipoEv.DE_NULO;
		this.m_DescPos.DP_NULL();
		this.m_pBicho = null;
		this.m_nTick = 0;
		this.m_uSonLogID = 0u;
		this.m_SonLog.Borra();
	}

	public int Serialise(ISavRW _pRW)
	{
		this.m_TipoEv = (TDescriptorEvento.ETipoEv)_pRW.savType((int)this.m_TipoEv);
		this.m_DescPos.Serialise(_pRW);
		this.m_nTick = _pRW.savType(this.m_nTick);
		this.m_pBicho = _pRW.savPtr(this.m_pBicho);
		this.m_uSonLogID = _pRW.savType(this.m_uSonLogID);
		this.m_SonLog.Serialise(_pRW);
		return 0;
	}

	public void CopyFrom(TDescriptorEvento aSrc)
	{
		this.m_TipoEv = aSrc.m_TipoEv;
		this.m_DescPos.CopyFrom(aSrc.m_DescPos);
		this.m_nTick = aSrc.m_nTick;
		this.m_pBicho = aSrc.m_pBicho;
		this.m_uSonLogID = aSrc.m_uSonLogID;
		this.m_SonLog.CopyFrom(aSrc.m_SonLog);
	}

	public enum ETipoEv
	{
		DE_NULO,
		DE_OIR_DISPARO,
		DE_OIR_GOLPE_PARED
	}
}

/// <summary>
/// One slot on a CPizarra. A null pBicho marks the slot as free, and BuscaLibre reuses it.
/// </summary>
public class TRegistroEv : ISavRWSerialise
{
	public CBicho pBicho;

	public bool bPuedeSalir;

	public EAccionEv eAccionEv;

	public int Serialise(ISavRW _pRW)
	{
		this.pBicho = _pRW.savPtr(this.pBicho);
		this.bPuedeSalir = _pRW.savType(this.bPuedeSalir);
		this.eAccionEv = (EAccionEv)_pRW.savType((int)this.eAccionEv);
		return 0;
	}
}

public class CPizarra : ISavRWSerialise
{
	public class TBichoDist2
	{
		public int nRegID;

		public float fDist2;

		public void CopyFrom(CPizarra.TBichoDist2 aSrc)
		{
			this.nRegID = aSrc.nRegID;
			this.fDist2 = aSrc.fDist2;
		}
	}

	/// <summary>
	/// Number of slots that currently hold a creature, not the size of m_ConjDinRegistroEv, which
	/// keeps freed slots.
	/// </summary>
	public uint m_nCantidadAlemanesRegistrados;

	/// <summary>
	/// Upper limit on how many registered creatures Run marks to attend.
	/// </summary>
	public uint m_nCantidadDeAlemanesQueAtiendenEvento;

	public TDescriptorEvento m_DescEvento = new TDescriptorEvento();

	public CDynamicSet<TRegistroEv> m_ConjDinRegistroEv = new CDynamicSet<TRegistroEv>();

	public int Init(TDescriptorEvento DescriptorEvento, uint _uMaxAlemanesAtienden)
	{
		// Resetting drops earlier registrations, so a reused board starts empty with the new
		// event.
		this.End();
		this.BorraVars();
		this.m_DescEvento.CopyFrom(DescriptorEvento);
		this.m_nCantidadDeAlemanesQueAtiendenEvento = _uMaxAlemanesAtienden;
		return 0;
	}

	public void End()
	{
	}

	public void BorraVars()
	{
		this.m_DescEvento.Clear();
		this.m_ConjDinRegistroEv.Vacia();
		this.m_nCantidadAlemanesRegistrados = 0u;
		this.m_nCantidadDeAlemanesQueAtiendenEvento = 0u;
	}

	public void Run()
	{
		if (this.m_nCantidadAlemanesRegistrados != 0u)
		{
			// When registrations do not exceed the limit, every creature attends and no distances
			// are computed.
			if (this.m_nCantidadDeAlemanesQueAtiendenEvento >= this.m_nCantidadAlemanesRegistrados)
			{
				for (int i = 0; i < this.m_ConjDinRegistroEv.Cuenta(); i++)
				{
					if (this.m_ConjDinRegistroEv.GetpElem(i).pBicho != null)
					{
						this.m_ConjDinRegistroEv.GetpElem(i).eAccionEv = EAccionEv.AEV_ATENDER;
					}
				}
			}
			else
			{
				uint indice = 0u;
				// Fills one entry per occupied slot, which relies on
				// m_nCantidadAlemanesRegistrados equalling the number of slots with a non-null
				// pBicho.
				CPizarra.TBichoDist2[] distancias = Arrays.NewArray<CPizarra.TBichoDist2>(this.m_nCantidadAlemanesRegistrados);
				for (int j = 0; j < this.m_ConjDinRegistroEv.Cuenta(); j++)
				{
					if (this.m_ConjDinRegistroEv.GetpElem(j).pBicho != null)
					{
						distancias[(int)indice].nRegID = j;
						// Squared distances sort in the same order as real distances, so no square
						// root is taken.
						distancias[(int)indice].fDist2 = Misc.Dist2DescPos(this.m_ConjDinRegistroEv.GetpElem(j).pBicho.GetpDescPos(), this.m_DescEvento.m_DescPos);
						indice += 1u;
					}
				}
				// On each pass, any later entry that is nearer swaps into position k, so k ends up
				// holding the nearest remaining entry. Example: 9,4,1 becomes 1,9,4, then 1,4,9.
				for (int k = 0; k < (int)this.m_nCantidadAlemanesRegistrados; k++)
				{
					for (int l = k + 1; l < (int)this.m_nCantidadAlemanesRegistrados; l++)
					{
						if (distancias[l].fDist2 < distancias[k].fDist2)
						{
							CPizarra.TBichoDist2 tbichoDist = new CPizarra.TBichoDist2();
							tbichoDist.CopyFrom(distancias[k]);
							distancias[k] = distancias[l];
							distancias[l] = tbichoDist;
						}
					}
				}
				// The closest entries up to the limit attend and the rest ignore. With a limit of
				// 2 and distances 1, 4, 9, the first two attend and the third ignores.
				for (uint i = 0u; i < this.m_nCantidadDeAlemanesQueAtiendenEvento; i += 1u)
				{
					this.m_ConjDinRegistroEv.GetpElem(distancias[(int)i].nRegID).eAccionEv = EAccionEv.AEV_ATENDER;
				}
				for (uint i = this.m_nCantidadDeAlemanesQueAtiendenEvento; i < this.m_nCantidadAlemanesRegistrados; i += 1u)
				{
					this.m_ConjDinRegistroEv.GetpElem(distancias[(int)i].nRegID).eAccionEv = EAccionEv.AEV_IGNORAR;
				}
				distancias = null;
			}
		}
	}

	public bool TestComparaEventos(TDescriptorEvento DescEvento)
	{
		// Events match on the same tick and type. For the two heard types, the sound log id must
		// match as well.
		bool coinciden = DescEvento.m_nTick == this.m_DescEvento.m_nTick && DescEvento.m_TipoEv == this.m_DescEvento.m_TipoEv;
		bool result;
		if (coinciden)
		{
			TDescriptorEvento.ETipoEv tipoEv = DescEvento.m_TipoEv;
			if (tipoEv == TDescriptorEvento.ETipoEv.DE_OIR_DISPARO || tipoEv == TDescriptorEvento.ETipoEv.DE_OIR_GOLPE_PARED)
			{
				coinciden = (DescEvento.m_uSonLogID == this.m_DescEvento.m_uSonLogID);
			}
			result = coinciden;
		}
		else
		{
			result = coinciden;
		}
		return result;
	}

	public int Registra(CBicho pBichoQuien, bool bPuedeSalir, TDescriptorEvento DescriptorEvento)
	{
		// Freed slots are reused before the set grows. The returned id is the slot index.
		int idRegistro = this.BuscaLibre();
		if (idRegistro == -1)
		{
			this.m_ConjDinRegistroEv.Inserta(new TRegistroEv());
			idRegistro = this.m_ConjDinRegistroEv.Cuenta() - 1;
		}
		if (this.m_ConjDinRegistroEv.GetpElem(idRegistro) == null)
		{
			this.m_ConjDinRegistroEv.SetElem(idRegistro, new TRegistroEv());
		}
		this.m_ConjDinRegistroEv.GetpElem(idRegistro).pBicho = pBichoQuien;
		this.m_ConjDinRegistroEv.GetpElem(idRegistro).bPuedeSalir = bPuedeSalir;
		// The mark stays unevaluated until the next Run. A new registration can change which
		// creatures attend on this board.
		this.m_ConjDinRegistroEv.GetpElem(idRegistro).eAccionEv = EAccionEv.AEV_SIN_EVALUAR;
		this.m_nCantidadAlemanesRegistrados += 1u;
		return idRegistro;
	}

	public bool DesRegistra(int nRegistroID)
	{
		// Only the creature is cleared; the record stays in the set as a free slot. Returns true
		// once the last creature has left.
		this.m_ConjDinRegistroEv.GetpElem(nRegistroID).pBicho = null;
		this.m_nCantidadAlemanesRegistrados -= 1u;
		return this.m_nCantidadAlemanesRegistrados == 0u;
	}

	private int BuscaLibre()
	{
		int result = -1;
		int i = 0;
		while (i < this.m_ConjDinRegistroEv.Cuenta() && result == -1)
		{
			if (this.m_ConjDinRegistroEv.GetpElem(i).pBicho == null)
			{
				result = i;
			}
			i++;
		}
		return result;
	}

	public int Serialise(ISavRW _pRW)
	{
		this.m_DescEvento.Serialise(_pRW);
		this.m_ConjDinRegistroEv = _pRW.savSerialiseSet<TRegistroEv>(this.m_ConjDinRegistroEv);
		this.m_nCantidadAlemanesRegistrados = _pRW.savType(this.m_nCantidadAlemanesRegistrados);
		this.m_nCantidadDeAlemanesQueAtiendenEvento = _pRW.savType(this.m_nCantidadDeAlemanesQueAtiendenEvento);
		return 0;
	}
}

public class CGestorReaccionAlemanes : ISavRWSerialise
{
	/// <summary>
	/// How many soldiers a globalized event draws (Registra's last argument): a wall knock fewer
	/// than a shot, and a shot fewer than the default of 3.
	/// </summary>
	public enum TPrioridadGlobalizador : uint
	{
		GE_NIVEL_BAJO = 1,
		GE_NIVEL_MEDIO = 2
	}

	/// <summary>
	/// Handle held by a registered creature: the board index and the slot index on that board. An
	/// nPizarraID of -1 marks it invalid.
	/// </summary>
	public class TRegID : ISavRWSerialise
	{
		public int nPizarraID;

		public int nRegistroID;

		public bool TestEsValido()
		{
			return this.nPizarraID != -1;
		}

		public void Invalida()
		{
			this.nPizarraID = -1;
		}

		public int Serialise(ISavRW _pRW)
		{
			this.nPizarraID = _pRW.savType(this.nPizarraID);
			this.nRegistroID = _pRW.savType(this.nRegistroID);
			return 0;
		}
	}

	private bool m_bOk;

	private CDynamicSet<CPizarra> m_ConjDin_pPizarra = new CDynamicSet<CPizarra>();

	public CGestorReaccionAlemanes()
	{
		this.m_bOk = false;
	}

	public int Init()
	{
		this.m_bOk = true;
		this.m_ConjDin_pPizarra.Init(4);
		return 0;
	}

	public void End()
	{
		this.LiberaVars();
	}

	public bool IsOk()
	{
		return this.m_bOk;
	}

	public void BorraVars()
	{
	}

	public void LiberaVars()
	{
		this.m_ConjDin_pPizarra.Reset();
	}

	public void Run()
	{
		// Null boards are skipped. Empty boards still run, but their Run does nothing.
		for (int i = 0; i < this.m_ConjDin_pPizarra.Cuenta(); i++)
		{
			if (this.m_ConjDin_pPizarra.GetElem(i) != null)
			{
				this.m_ConjDin_pPizarra.GetElem(i).Run();
			}
		}
	}

	public CGestorReaccionAlemanes.TRegID Registra(CBicho pBichoQuien, bool bPuedeSalir, TDescriptorEvento DescriptorEvento, uint _uMaxAlemanesAtienden = 3u)
	{
		CGestorReaccionAlemanes.TRegID tregID = new CGestorReaccionAlemanes.TRegID();
		tregID.nPizarraID = -1;
		tregID.nRegistroID = -1;
		int indiceLibre = -1;
		// Looks for a board already handling a matching event. Boards with no creatures are noted
		// as free, and the last one seen before a match or the end is used.
		for (int j = 0; j < this.m_ConjDin_pPizarra.Cuenta(); j++)
		{
			CPizarra cpizarra = this.m_ConjDin_pPizarra.GetElem(j);
			if (cpizarra != null)
			{
				if (cpizarra.m_nCantidadAlemanesRegistrados == 0u)
				{
					indiceLibre = j;
				}
				else
				{
					if (this.m_ConjDin_pPizarra.GetElem(j).TestComparaEventos(DescriptorEvento))
					{
						tregID.nPizarraID = j;
						break;
					}
				}
			}
		}
		if (tregID.nPizarraID == -1)
		{
			if (indiceLibre != -1)
			{
				tregID.nPizarraID = indiceLibre;
			}
			else
			{
				CPizarra pPtr = new CPizarra();
				this.m_ConjDin_pPizarra.Inserta(pPtr);
				tregID.nPizarraID = this.m_ConjDin_pPizarra.Cuenta() - 1;
			}
			// Only a board newly taken for this event is initialised. Joining a matching board
			// keeps that board's event and limit, so _uMaxAlemanesAtienden then has no effect.
			this.m_ConjDin_pPizarra.GetElem(tregID.nPizarraID).Init(DescriptorEvento, _uMaxAlemanesAtienden);
		}
		tregID.nRegistroID = this.m_ConjDin_pPizarra.GetElem(tregID.nPizarraID).Registra(pBichoQuien, bPuedeSalir, DescriptorEvento);
		return tregID;
	}

	public EAccionEv DimeAccion(CGestorReaccionAlemanes.TRegID RegID, CBicho pBichoquien, TDescriptorEvento pDescriptorEvento)
	{
		// The handle must come from Registra and must not yet be deregistered. The board's event
		// is copied into the caller's descriptor.
		pDescriptorEvento.CopyFrom(this.m_ConjDin_pPizarra.GetElem(RegID.nPizarraID).m_DescEvento);
		return this.m_ConjDin_pPizarra.GetElem(RegID.nPizarraID).m_ConjDinRegistroEv.GetpElem(RegID.nRegistroID).eAccionEv;
	}

	public void DesRegistra(CGestorReaccionAlemanes.TRegID RegID)
	{
		if (this.m_ConjDin_pPizarra.Cuenta() != 0)
		{
			CPizarra cpizarra = this.m_ConjDin_pPizarra.GetElem(RegID.nPizarraID);
			if (cpizarra != null)
			{
				// When the last creature leaves, the board is cleared, which also zeroes its
				// limit, and Registra can take it for another event.
				if (cpizarra.DesRegistra(RegID.nRegistroID))
				{
					cpizarra.BorraVars();
				}
			}
		}
	}

	public int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			this.BorraVars();
		}
		this.m_bOk = _pRW.savType(this.m_bOk);
		if (this.m_bOk)
		{
			// The boards are saved with their registrations, so TRegID handles held by creatures
			// still point to the same board and slot after loading.
			this.m_ConjDin_pPizarra = _pRW.savSerialiseSet<CPizarra>(this.m_ConjDin_pPizarra);
		}
		return 0;
	}
}
