/*
 * Holds an alambrada's two cut positions, its waiting positions and its cut state, plus the
 * component that drives it. Init reads the map, both cut positions and the names of the waiting
 * positions. PostInit turns those names into positions through the world's position bank. Attach
 * raises sector flag 2048 and sets usable and cursor flags. CortaAlambrada runs on MSG_ACTUASOBRE
 * or on a dynamic collision of type 3 or less, and it marks the alambrada cut once. If the sector
 * reports EsAlambrada, it also clears flag 2048, plays ROTA and clears the cursor flag.
 */
using System;

public class TInfoAlambrada
{
	public string[] pcPosEsperar;
	public CPosicion[] pvpPosEsperar;
	public uint uNumPosEsperar;
	/// <summary>
	/// Exactly two cut descriptors exist. GetNumPosicionesCortar returns 2 to match, and Serialise
	/// writes entries 0 and 1.
	/// </summary>
	public TDescriptorPosicion[] avDescPosCortar = Arrays.NewArray<TDescriptorPosicion>(2);
	public bool bSiendoCortada;
	public bool bCortada;
	public bool Cortada()
	{
		return this.bCortada;
	}
	public bool SiendoCortada()
	{
		return this.bSiendoCortada;
	}
	/// <summary>
	/// Scans from the last waiting position toward the first and returns the first one without an
	/// occupant. For example, with three positions where index 2 is occupied and index 1 is free,
	/// it returns index 1.
	/// </summary>
	public CPosicion GetPosicionEsperar()
	{
		uint i = this.uNumPosEsperar;
		uint iPrevio;
		do
		{
			iPrevio = i;
			i = iPrevio - 1U;
		}
		while (iPrevio != 0U && this.pvpPosEsperar[(int)((UIntPtr)i)].HayOcupante());
		// The index wraps to uint max once the scan passes index 0, which happens when every
		// position is occupied or the count is 0. Either case returns null.
		bool todasOcupadas = i == 4294967295U;
		CPosicion result;
		if (todasOcupadas)
		{
			result = null;
		}
		else
		{
			result = this.pvpPosEsperar[(int)((UIntPtr)i)];
		}
		return result;
	}
	public TDescriptorPosicion[] GetPosicionesCortar()
	{
		return this.avDescPosCortar;
	}
	public TDescriptorPosicion[] GetPosicionCortarParaAleman()
	{
		// Returns the same array as GetPosicionesCortar.
		return this.avDescPosCortar;
	}
	public uint GetNumPosicionesCortar()
	{
		return 2U;
	}
	public int Serialise(ISavRW _pRW)
	{
		this.uNumPosEsperar = _pRW.savType(this.uNumPosEsperar);
		this.bSiendoCortada = _pRW.savType(this.bSiendoCortada);
		this.bCortada = _pRW.savType(this.bCortada);
		this.avDescPosCortar[0].Serialise(_pRW);
		this.avDescPosCortar[1].Serialise(_pRW);
		// Waiting positions are stored as references and their names as strings. Reading must
		// follow this exact field order.
		this.pvpPosEsperar = _pRW.savSerialiseArrayPtr(this.pvpPosEsperar);
		this.pcPosEsperar = _pRW.savStandardSerialise(this.pcPosEsperar);
		return 0;
	}
}

public class CAlambrada : CCompor
{
	private TInfoAlambrada m_Info = new TInfoAlambrada();
	public CAlambrada()
	{
		this.m_bOk = false;
	}
	/// <summary>
	/// Every step runs only while result is 0, so the first failure leaves the rest undone. Init fails
	/// (returns 1) when the ESC map is missing, when POSA or POSB is absent, or when either cut
	/// position lies outside any sector of that map. POSESPERA is read whatever the result.
	/// </summary>
	public override int Init(CMsb pMsb)
	{
		// Fields are cleared before End runs and before anything is read from the msb.
		this.BorraVars();
		this.End();
		int result = 0;
		TVector3 zero = new TVector3
		{
			x = 0f,
			y = 0f,
			z = 0f
		};
		if (result == 0)
		{
			result = base.Init(pMsb);
		}
		int keyedInt = pMsb.FindKeyedInt("ESC", 0);
		// The map is fetched even if base.Init failed, but it is only checked when result is still
		// 0.
		CMapa mapa = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)keyedInt);
		if (result == 0)
		{
			result = ((mapa != null) ? 0 : 1);
		}
		if (result == 0)
		{
			CMsb cMsbPosA = pMsb.FindKey("POSA");
			if (cMsbPosA != null)
			{
				cMsbPosA.GetVector3(ref this.m_Info.avDescPosCortar[0].Posicion);
			}
			else
			{
				this.m_Info.avDescPosCortar[0].Posicion = zero;
			}
			// A missing POSA leaves a zero position and fails Init. Without a sector, the cut
			// descriptor cannot be used.
			if (cMsbPosA == null)
			{
				result = 1;
			}
		}
		if (result == 0)
		{
			this.m_Info.avDescPosCortar[0].pSector = mapa.FindSector(this.m_Info.avDescPosCortar[0].Posicion);
			result = ((this.m_Info.avDescPosCortar[0].pSector != null) ? 0 : 1);
		}
		if (result == 0)
		{
			CMsb cMsbPosB = pMsb.FindKey("POSB");
			if (cMsbPosB != null)
			{
				cMsbPosB.GetVector3(ref this.m_Info.avDescPosCortar[1].Posicion);
			}
			else
			{
				this.m_Info.avDescPosCortar[1].Posicion = zero;
			}
			if (cMsbPosB == null)
			{
				result = 1;
			}
		}
		if (result == 0)
		{
			this.m_Info.avDescPosCortar[1].pSector = mapa.FindSector(this.m_Info.avDescPosCortar[1].Posicion);
			result = ((this.m_Info.avDescPosCortar[1].pSector != null) ? 0 : 1);
		}
		CMsb cMsbPosEspera = pMsb.FindKey("POSESPERA");
		if (cMsbPosEspera != null)
		{
			// The count of indexed children becomes uNumPosEsperar. With 0, no arrays are
			// allocated and the loop does not run.
			uint numIndexed = (uint)cMsbPosEspera.GetNumIndexed();
			this.m_Info.uNumPosEsperar = numIndexed;
			if (numIndexed != 0U)
			{
				this.m_Info.pcPosEsperar = new string[(int)((UIntPtr)numIndexed)];
				this.m_Info.pvpPosEsperar = new CPosicion[(int)((UIntPtr)numIndexed)];
			}
			for (uint i = 0U; i < numIndexed; i += 1U)
			{
				this.m_Info.pcPosEsperar[(int)((UIntPtr)i)] = cMsbPosEspera.GetByIndex((int)i).GetStr();
			}
		}
		return result;
	}
	public override void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			base.End();
		}
	}
	public override int Attach(CBicho _pBicho)
	{
		int result = base.Attach(_pBicho);
		TSector sector = this.m_pBicho.GetSector();
		Globals.g_pMundo.GetCambiaSectores().ActivaFlags(sector, 2048U);
		_pBicho.SetTipoBicho(TipoBicho.TPB_ALAMBRADA, this.m_Info);
		_pBicho.GetFlagsUsable().Set(268435456U);
		_pBicho.GetFlagsCursor().Set(16384U);
		return result;
	}
	public override void PostInit()
	{
		this.m_pBicho.ActualizaPosicionZonaSeleccion();
		uint i = this.m_Info.uNumPosEsperar;
		while (i-- != 0U)
		{
			// Runs from the last index down, filling each slot with the bank position of the same
			// name.
			this.m_Info.pvpPosEsperar[(int)((UIntPtr)i)] = Globals.g_pMundo.GetBancoPosiciones().GetPosicionByName(this.m_Info.pcPosEsperar[(int)((UIntPtr)i)]);
		}
	}
	public override void RecibeMensaje(int iMensaje, object objParam)
	{
		TMensaje tmensaje = (TMensaje)iMensaje;
		MsgTypeContainer msgTypeContainer = objParam as MsgTypeContainer;
		switch (tmensaje)
		{
			case TMensaje.MSG_ACTUASOBRE:
				this.CortaAlambrada();
				break;
			default:
				if (tmensaje != TMensaje.MSG_VOY_A_CORTARTE)
				{
					if (tmensaje == TMensaje.MSG_COLISION_DINAMICA)
					{
						// The collision parameter is treated as the colliding CBicho, and only
						// types 0 to 3 cut the alambrada.
						bool b = ((CBicho)objParam).GetTipoColision() <= 3U;
						if (b)
						{
							this.CortaAlambrada();
						}
					}
				}
				else
				{
					// The message carries a bool that sets or clears the being-cut state.
					this.m_Info.bSiendoCortada = msgTypeContainer.m_bool;
				}
				break;
		}
	}
	private void BorraVars()
	{
		this.m_Info.avDescPosCortar[0].DP_NULL();
		this.m_Info.avDescPosCortar[1].DP_NULL();
		this.m_Info.pvpPosEsperar = null;
		this.m_Info.uNumPosEsperar = 0U;
		this.m_Info.pcPosEsperar = null;
		this.m_Info.bSiendoCortada = false;
		this.m_Info.bCortada = false;
	}
	private void LiberaVars()
	{
		this.m_Info.pcPosEsperar = null;
		this.m_Info.pvpPosEsperar = null;
	}
	private void CortaAlambrada()
	{
		// The guard makes cutting one-time. bCortada is set even when the sector is not an
		// alambrada, so later calls never reach the visual changes.
		if (!this.m_Info.bCortada)
		{
			this.m_Info.bCortada = true;
			TSector sector = this.m_pBicho.GetSector();
			if (sector.EsAlambrada())
			{
				Globals.g_pMundo.GetCambiaSectores().DesactivaFlags(sector, 2048U);
				this.m_pBicho.GetAnimador2d().SetSecuencia("ROTA", 0f);
				this.m_pBicho.GetAnimador2d().SetTipoVisualDinamicos(ETipoVisualDinamico.TVD_PREFERENTE);
				this.m_pBicho.GetFlagsCursor().Clear(16384U);
			}
		}
	}
	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			// On load, state is reset first so that fields not in the save start from BorraVars
			// values.
			this.BorraVars();
		}
		base.Serialise(_pRW);
		if (base.IsOk())
		{
			this.m_Info.Serialise(_pRW);
			if (_pRW.IsReading())
			{
				this.m_pBicho.SetTipoBicho(TipoBicho.TPB_ALAMBRADA, this.m_Info);
			}
		}
		return 0;
	}
}
