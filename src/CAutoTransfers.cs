/// <summary>
/// Builds and keeps the list of automatic transfers, each linking an origin sector in one scenario
/// map to a destination sector, position and facing in another scenario. Init reads the entries
/// from a CMsb tree and resolves maps through Globals.g_pMundo. It keeps only entries whose origin
/// and destination sectors are both found, and marks their origin sectors with flags in the world's
/// CCambiaSectores. GetATInfo answers which transfer starts at a given sector, and Serialise writes
/// or reads m_bok and the whole list through an ISavRW. GetATInfo and Serialise both walk the list
/// with the single member iterator m_TATInfo_Iter.
/// </summary>
public class CAutoTransfers
{
	/// <summary>
	/// Bit of TATInfo.uflags for pedestrians; Init sets it as the literal 1U, and
	/// AutoTransferPeatones tests the same bit.
	/// </summary>
	public const uint FL_TRANSFER_PEATONES = 1U;

	/// <summary>
	/// Bit of TATInfo.uflags for vehicles; Init sets it as the literal 2U, and
	/// AutoTransferVehiculos tests it.
	/// </summary>
	public const uint FL_TRANSFER_VEHICULOS = 2U;

	public CAutoTransfers()
	{
		this.m_atinfo = new CLinkedListPtr<CAutoTransfers.TATInfo>();
		this.m_bok = false;
	}

	/// <summary>
	/// Each indexed child of _pdata describes one transfer through the keys ESC, POS, ESCDEST,
	/// POSDEST, ANGDEST, ANGORIG, AUTOTRANSFER_PEATONES and AUTOTRANSFER_VEHICULOS. Entries that
	/// cannot be resolved are dropped silently. The method returns 0 and leaves IsOk true even when
	/// _pdata is null or no entry survives.
	/// </summary>
	public int Init(CMsb _pdata)
	{
		if (_pdata != null)
		{
			int numIndexed = _pdata.GetNumIndexed();
			for (int i = 0; i < numIndexed; i++)
			{
				CMsb byIndex = _pdata.GetByIndex(i);
				bool binsertado = false;
				CAutoTransfers.TATInfo tatinfo = new CAutoTransfers.TATInfo();
				bool besid = false;
				CMsb cmsb = byIndex.FindKey("ESC");
				if (cmsb != null)
				{
					// An ESC text of at most two characters, such as "7" or "12", is read as a
					// numeric scenario id, and a longer text is looked up as a map name. The same
					// choice decides how ESCDEST is read, whatever the length of ESCDEST itself.
					besid = (cmsb.GetStr().Length <= 2);
				}
				CMapa cmapa;
				if (besid)
				{
					cmapa = Globals.g_pMundo.GetMapaSectoresById(byIndex.FindKeyedInt("ESC", 0));
				}
				else
				{
					// When ESC is absent, the id flag stays false and no origin map is found.
					cmapa = (cmsb != null) ? Globals.g_pMundo.GetMapaSectoresByName(cmsb.GetStr()) : null;
				}
				if (cmapa != null)
				{
					TVector3 vpos = default(TVector3);
					byIndex.FindKeyedVector3("POS", ref vpos, TVector3.Zero);
					// The 3D sector search is tried first, with the plain FindSector as fallback;
					// a missing POS uses TVector3.Zero as its default.
					tatinfo.psecorig = cmapa.FindSector3D(vpos);
					if (tatinfo.psecorig == null)
					{
						tatinfo.psecorig = cmapa.FindSector(vpos);
					}
					if (tatinfo.psecorig != null)
					{
						CMsb cmsbdest = byIndex.FindKey("ESCDEST");
						string szescdest = (!besid && cmsbdest != null) ? cmsbdest.GetStr() : null;
						// In id form a missing ESCDEST reads as 0, and in name form it gives -1.
						// Either id then goes to GetMapaSectoresById, and a null map there drops
						// the entry.
						tatinfo.iescdest = (besid ? byIndex.FindKeyedInt("ESCDEST", 0) : (szescdest != null ? Globals.g_pMundo.GetIdEscenarioMundoVisualByName(szescdest) : -1));
						cmapa = Globals.g_pMundo.GetMapaSectoresById(tatinfo.iescdest);
						if (cmapa != null)
						{
							// vpos is reused here and refilled from POSDEST, with TVector3.Zero as
							// the default, instead of keeping the origin position.
							byIndex.FindKeyedVector3("POSDEST", ref vpos, TVector3.Zero);
							tatinfo.vposdest = vpos;
							tatinfo.psecdest = cmapa.FindSector3D(vpos);
							if (tatinfo.psecdest == null)
							{
								tatinfo.psecdest = cmapa.FindSector(vpos);
							}
							tatinfo.tangdest.SetGrados(byIndex.FindKeyedFloat("ANGDEST", 0f));
							// ANGORIG defaults to the destination angle. An entry giving only
							// ANGDEST = 90 gets 90 degrees at both ends, and an entry giving
							// neither gets 0 for both.
							tatinfo.tangorig.SetGrados(byIndex.FindKeyedFloat("ANGORIG", tatinfo.tangdest.GetGrados()));
							if (tatinfo.psecorig != null && tatinfo.psecdest != null)
							{
								// Pedestrian transfer is on unless the entry turns it off, and
								// vehicle transfer is off unless turned on. uflags is set only on
								// this path, so a rejected entry keeps it at 0.
								tatinfo.uflags = (byIndex.FindKeyedBool("AUTOTRANSFER_PEATONES", true) ? 1U : 0U);
								tatinfo.uflags |= (byIndex.FindKeyedBool("AUTOTRANSFER_VEHICULOS", false) ? 2U : 0U);
								this.m_atinfo.InsUltimo(tatinfo);
								binsertado = true;
							}
						}
						CCambiaSectores cambiaSectores = Globals.g_pMundo.GetCambiaSectores();
						// This step runs even for an entry that was not inserted. In that case
						// uflags is still 0, so no flag is activated on the origin sector.
						if (tatinfo.AutoTransferPeatones())
						{
							cambiaSectores.ActivaFlags(tatinfo.psecorig, 8388608U);
						}
						if (tatinfo.AutoTransferVehiculos())
						{
							cambiaSectores.ActivaFlags(tatinfo.psecorig, 16777216U);
						}
					}
				}
				if (!binsertado)
				{
					tatinfo = null;
				}
			}
		}
		this.TestAutotransfers();
		this.m_bok = true;
		if (!this.m_bok)
		{
			return 1;
		}
		return 0;
	}

	public void End()
	{
		this.m_atinfo.Init();
	}

	public bool IsOk()
	{
		return this.m_bok;
	}

	/// <summary>
	/// Compares _psec by reference against each entry's origin sector and returns the first match,
	/// or null. The iterator is released with End before returning.
	/// </summary>
	public CAutoTransfers.TATInfo GetATInfo(TSector _psec)
	{
		CAutoTransfers.TATInfo tatinfo = null;
		this.m_TATInfo_Iter.Set(this.m_atinfo, true);
		while (tatinfo == null && !this.m_TATInfo_Iter.IsAtEnd)
		{
			CAutoTransfers.TATInfo tatinfoactual = (CAutoTransfers.TATInfo)this.m_TATInfo_Iter;
			if (object.ReferenceEquals(_psec, tatinfoactual.psecorig))
			{
				tatinfo = tatinfoactual;
			}
			this.m_TATInfo_Iter++;
		}
		this.m_TATInfo_Iter.End();
		return tatinfo;
	}

	public CLinkedListPtr<CAutoTransfers.TATInfo> GetListaAutoTransfers()
	{
		return this.m_atinfo;
	}

	/// <summary>
	/// The order written, which is m_bok, then the entry count, then each entry through
	/// TATInfo.Serialise, is the order read back, so both branches must stay in step. On reading,
	/// entries are added to whatever m_atinfo already holds, because nothing is cleared first.
	/// </summary>
	public int Serialise(ISavRW _pRW)
	{
		int result = 0;
		this.m_bok = _pRW.savType(this.m_bok);
		if (result == 0)
		{
			if (_pRW.IsWriting())
			{
				int cantidad = (int)this.m_atinfo.Cuenta();
				_pRW.savType(cantidad);
				this.m_TATInfo_Iter.Set(this.m_atinfo, true);
				while (!this.m_TATInfo_Iter.IsAtEnd && result == 0)
				{
					((CAutoTransfers.TATInfo)this.m_TATInfo_Iter).Serialise(_pRW);
					this.m_TATInfo_Iter++;
				}
				this.m_TATInfo_Iter.End();
			}
			else
			{
				int cantidad = _pRW.savType(0);
				for (int i = 0; i < cantidad && result == 0; i++)
				{
					CAutoTransfers.TATInfo tinfo = new CAutoTransfers.TATInfo();
					tinfo.Serialise(_pRW);
					this.m_atinfo.Inserta(tinfo);
				}
			}
		}
		return result;
	}

	private void TestAutotransfers()
	{
	}

	private bool m_bok;

	/// <summary>
	/// Transfers kept by Init or loaded by Serialise. GetListaAutoTransfers returns this same list
	/// object rather than a copy.
	/// </summary>
	private CLinkedListPtr<CAutoTransfers.TATInfo> m_atinfo = new CLinkedListPtr<CAutoTransfers.TATInfo>();

	/// <summary>
	/// Shared by GetATInfo and Serialise; each one positions it at the head with Set and releases
	/// it with End.
	/// </summary>
	private CLinkedListPtrIterator<CAutoTransfers.TATInfo> m_TATInfo_Iter = new CLinkedListPtrIterator<CAutoTransfers.TATInfo>();

	/// <summary>
	/// One resolved transfer: the origin sector, the destination scenario id, sector, position and
	/// both angles, and the flag bits.
	/// </summary>
	public class TATInfo
	{
		public int GetEscenarioDestino()
		{
			return this.iescdest;
		}

		public TSector GetSectorDestino()
		{
			return this.psecdest;
		}

		public TVector3 GetPosicionDestino()
		{
			return this.vposdest;
		}

		public TSector GetSectorOrigen()
		{
			return this.psecorig;
		}

		public TAngulo GetAnguloOrigen()
		{
			return this.tangorig;
		}

		public TAngulo GetAnguloDestino()
		{
			return this.tangdest;
		}

		public bool AutoTransferPeatones()
		{
			return (this.uflags & 1U) != 0U;
		}

		public bool AutoTransferVehiculos()
		{
			return (this.uflags & 2U) != 0U;
		}

		/// <summary>
		/// Sector references go through savPtr and every other field through savType, in a fixed
		/// order that reading must match exactly.
		/// </summary>
		public int Serialise(ISavRW _pRW)
		{
			int result = 0;
			this.psecorig = _pRW.savPtr(this.psecorig);
			this.psecdest = _pRW.savPtr(this.psecdest);
			this.iescdest = _pRW.savType(this.iescdest);
			this.vposdest = _pRW.savType(this.vposdest);
			this.tangorig = _pRW.savType(this.tangorig);
			this.tangdest = _pRW.savType(this.tangdest);
			this.uflags = _pRW.savType(this.uflags);
			return result;
		}

		public TSector psecorig;

		public TSector psecdest;

		public int iescdest;

		public TVector3 vposdest;

		public TAngulo tangorig;

		public TAngulo tangdest;

		/// <summary>
		/// Bit 1 enables pedestrian transfer and bit 2 enables vehicle transfer, so a value of 3
		/// enables both.
		/// </summary>
		public uint uflags;
	}
}
