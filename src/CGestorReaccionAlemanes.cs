using UnityEngine;

/// <summary>
/// Describes one heard event that soldiers can react to.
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

/// <summary>
/// Blackboard shared by all soldiers reacting to the same event; it decides which of them respond.
/// </summary>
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
	/// Counts only live registrations; freed slots keep their place in m_ConjDinRegistroEv with a
	/// null pBicho.
	/// </summary>
	public uint m_nCantidadAlemanesRegistrados;

	public uint m_nCantidadDeAlemanesQueAtiendenEvento;

	public TDescriptorEvento m_DescEvento = new TDescriptorEvento();

	public CDynamicSet<TRegistroEv> m_ConjDinRegistroEv = new CDynamicSet<TRegistroEv>();

	public int Init(TDescriptorEvento DescriptorEvento, uint _uMaxAlemanesAtienden)
	{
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

	/// <summary>
	/// When the cap covers everyone, all registered soldiers attend; otherwise only the nearest
	/// m_nCantidadDeAlemanesQueAtiendenEvento do.
	/// </summary>
	public void Run()
	{
		bool flag = this.m_nCantidadAlemanesRegistrados != 0u;
		if (flag)
		{
			bool flag2 = this.m_nCantidadDeAlemanesQueAtiendenEvento >= this.m_nCantidadAlemanesRegistrados;
			if (flag2)
			{
				for (int i = 0; i < this.m_ConjDinRegistroEv.Cuenta(); i++)
				{
					bool flag3 = this.m_ConjDinRegistroEv.GetpElem(i).pBicho != null;
					if (flag3)
					{
						this.m_ConjDinRegistroEv.GetpElem(i).eAccionEv = EAccionEv.AEV_ATENDER;
					}
				}
			}
			else
			{
				uint num = 0u;
				// Sized by the live count, which must equal the non-null entries filled below.
				CPizarra.TBichoDist2[] array = Arrays.NewArray<CPizarra.TBichoDist2>(this.m_nCantidadAlemanesRegistrados);
				for (int j = 0; j < this.m_ConjDinRegistroEv.Cuenta(); j++)
				{
					bool flag4 = this.m_ConjDinRegistroEv.GetpElem(j).pBicho != null;
					if (flag4)
					{
						array[(int)num].nRegID = j;
						array[(int)num].fDist2 = Misc.Dist2DescPos(this.m_ConjDinRegistroEv.GetpElem(j).pBicho.GetpDescPos(), this.m_DescEvento.m_DescPos);
						num += 1u;
					}
				}
				// Selection sort on squared distance, ascending, so the closest come first.
				// Example: distances squared 9, 1, 4 with a cap of 2 give attend to 1 and 4,
				// ignore to 9.
				for (int k = 0; k < (int)this.m_nCantidadAlemanesRegistrados; k++)
				{
					for (int l = k + 1; l < (int)this.m_nCantidadAlemanesRegistrados; l++)
					{
						bool flag5 = array[l].fDist2 < array[k].fDist2;
						if (flag5)
						{
							CPizarra.TBichoDist2 tbichoDist = new CPizarra.TBichoDist2();
							tbichoDist.CopyFrom(array[k]);
							array[k] = array[l];
							array[l] = tbichoDist;
						}
					}
				}
				for (uint num2 = 0u; num2 < this.m_nCantidadDeAlemanesQueAtiendenEvento; num2 += 1u)
				{
					this.m_ConjDinRegistroEv.GetpElem(array[(int)num2].nRegID).eAccionEv = EAccionEv.AEV_ATENDER;
				}
				for (uint num3 = this.m_nCantidadDeAlemanesQueAtiendenEvento; num3 < this.m_nCantidadAlemanesRegistrados; num3 += 1u)
				{
					this.m_ConjDinRegistroEv.GetpElem(array[(int)num3].nRegID).eAccionEv = EAccionEv.AEV_IGNORAR;
				}
				array = null;
			}
		}
	}

	/// <summary>
	/// Events match on tick and type; for shots and wall knocks the sound log ID must also match.
	/// </summary>
	public bool TestComparaEventos(TDescriptorEvento DescEvento)
	{
		bool flag = DescEvento.m_nTick == this.m_DescEvento.m_nTick && DescEvento.m_TipoEv == this.m_DescEvento.m_TipoEv;
		bool result;
		if (flag)
		{
			TDescriptorEvento.ETipoEv tipoEv = DescEvento.m_TipoEv;
			if (tipoEv == TDescriptorEvento.ETipoEv.DE_OIR_DISPARO || tipoEv == TDescriptorEvento.ETipoEv.DE_OIR_GOLPE_PARED)
			{
				flag = (DescEvento.m_uSonLogID == this.m_DescEvento.m_uSonLogID);
			}
			result = flag;
		}
		else
		{
			result = flag;
		}
		return result;
	}

	/// <summary>
	/// Reuses the first slot with no soldier before growing the set; the returned index is the
	/// registration ID for DimeAccion and DesRegistra.
	/// </summary>
	public int Registra(CBicho pBichoQuien, bool bPuedeSalir, TDescriptorEvento DescriptorEvento)
	{
		int num = this.BuscaLibre();
		bool flag = num == -1;
		if (flag)
		{
			this.m_ConjDinRegistroEv.Inserta(new TRegistroEv());
			num = this.m_ConjDinRegistroEv.Cuenta() - 1;
		}
		bool flag2 = this.m_ConjDinRegistroEv.GetpElem(num) == null;
		if (flag2)
		{
			this.m_ConjDinRegistroEv.SetElem(num, new TRegistroEv());
		}
		this.m_ConjDinRegistroEv.GetpElem(num).pBicho = pBichoQuien;
		this.m_ConjDinRegistroEv.GetpElem(num).bPuedeSalir = bPuedeSalir;
		// Stays unevaluated until the next Run assigns attend or ignore.
		this.m_ConjDinRegistroEv.GetpElem(num).eAccionEv = EAccionEv.AEV_SIN_EVALUAR;
		this.m_nCantidadAlemanesRegistrados += 1u;
		return num;
	}

	/// <summary>
	/// Returns true when the last soldier leaves, so the caller can clear the blackboard for reuse.
	/// </summary>
	public bool DesRegistra(int nRegistroID)
	{
		this.m_ConjDinRegistroEv.GetpElem(nRegistroID).pBicho = null;
		this.m_nCantidadAlemanesRegistrados -= 1u;
		return this.m_nCantidadAlemanesRegistrados == 0u;
	}

	private int BuscaLibre()
	{
		int num = -1;
		int i = 0;
		while (i < this.m_ConjDinRegistroEv.Cuenta() && num == -1)
		{
			bool flag = this.m_ConjDinRegistroEv.GetpElem(i).pBicho == null;
			if (flag)
			{
				num = i;
			}
			i++;
		}
		return num;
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
	/// Pair of blackboard index and slot index; nPizarraID -1 marks it invalid.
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
		// Starts the blackboard set with 4 entries.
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
		for (int i = 0; i < this.m_ConjDin_pPizarra.Cuenta(); i++)
		{
			bool flag = this.m_ConjDin_pPizarra.GetElem(i) != null;
			if (flag)
			{
				this.m_ConjDin_pPizarra.GetElem(i).Run();
			}
		}
	}

	/// <summary>
	/// Joins an existing blackboard whose event matches; otherwise reuses an empty one or adds a
	/// new one, and initialises it with this event. By default at most 3 soldiers attend.
	/// </summary>
	public CGestorReaccionAlemanes.TRegID Registra(CBicho pBichoQuien, bool bPuedeSalir, TDescriptorEvento DescriptorEvento, uint _uMaxAlemanesAtienden = 3u)
	{
		CGestorReaccionAlemanes.TRegID tregID = new CGestorReaccionAlemanes.TRegID();
		tregID.nPizarraID = -1;
		tregID.nRegistroID = -1;
		int i = -1;
		for (int j = 0; j < this.m_ConjDin_pPizarra.Cuenta(); j++)
		{
			CPizarra cpizarra = this.m_ConjDin_pPizarra.GetElem(j);
			bool flag = cpizarra != null;
			if (flag)
			{
				// An empty blackboard is only remembered, not taken, since a matching active one
				// later in the set is preferred.
				bool flag2 = cpizarra.m_nCantidadAlemanesRegistrados == 0u;
				if (flag2)
				{
					i = j;
				}
				else
				{
					bool flag3 = this.m_ConjDin_pPizarra.GetElem(j).TestComparaEventos(DescriptorEvento);
					if (flag3)
					{
						tregID.nPizarraID = j;
						break;
					}
				}
			}
		}
		bool flag4 = tregID.nPizarraID == -1;
		if (flag4)
		{
			bool flag5 = i != -1;
			if (flag5)
			{
				tregID.nPizarraID = i;
			}
			else
			{
				CPizarra pPtr = new CPizarra();
				this.m_ConjDin_pPizarra.Inserta(pPtr);
				tregID.nPizarraID = this.m_ConjDin_pPizarra.Cuenta() - 1;
			}
			this.m_ConjDin_pPizarra.GetElem(tregID.nPizarraID).Init(DescriptorEvento, _uMaxAlemanesAtienden);
		}
		tregID.nRegistroID = this.m_ConjDin_pPizarra.GetElem(tregID.nPizarraID).Registra(pBichoQuien, bPuedeSalir, DescriptorEvento);
		return tregID;
	}

	/// <summary>
	/// Also copies the blackboard's event into pDescriptorEvento, so the caller reacts to the
	/// shared event, not its own copy.
	/// </summary>
	public EAccionEv DimeAccion(CGestorReaccionAlemanes.TRegID RegID, CBicho pBichoquien, TDescriptorEvento pDescriptorEvento)
	{
		pDescriptorEvento.CopyFrom(this.m_ConjDin_pPizarra.GetElem(RegID.nPizarraID).m_DescEvento);
		return this.m_ConjDin_pPizarra.GetElem(RegID.nPizarraID).m_ConjDinRegistroEv.GetpElem(RegID.nRegistroID).eAccionEv;
	}

	public void DesRegistra(CGestorReaccionAlemanes.TRegID RegID)
	{
		bool flag = this.m_ConjDin_pPizarra.Cuenta() != 0;
		if (flag)
		{
			CPizarra cpizarra = this.m_ConjDin_pPizarra.GetElem(RegID.nPizarraID);
			bool flag2 = cpizarra != null;
			if (flag2)
			{
				bool flag3 = cpizarra.DesRegistra(RegID.nRegistroID);
				if (flag3)
				{
					// Clearing the emptied blackboard lets Registra reuse its slot for another
					// event.
					cpizarra.BorraVars();
				}
			}
		}
	}

	public int Serialise(ISavRW _pRW)
	{
		bool flag = _pRW.IsReading();
		if (flag)
		{
			this.BorraVars();
		}
		this.m_bOk = _pRW.savType(this.m_bOk);
		bool bOk = this.m_bOk;
		if (bOk)
		{
			this.m_ConjDin_pPizarra = _pRW.savSerialiseSet<CPizarra>(this.m_ConjDin_pPizarra);
		}
		return 0;
	}
}
