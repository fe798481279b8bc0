/*
 * Sets up a generic outfit item from its definition record and keeps its state in one info object
 * shared with the owning entity. Init clears the state, then reads the outfit type, rank,
 * appearance, flags, prisoner zone name, unit count and wear, and stores the uniform id in slot 0
 * of the uniform table. PostInit then resolves the zone name, clamps the unit count and adds one
 * table entry for each extra unit. Attach and Serialise register the same info object as the
 * entity's type data, so other code reads its live values through the entity.
 */
using System;
using System.Globalization;

public class CComporTrajeGenerico : CCompor
{
	/// <summary>
	/// Zone name is kept from Init only until PostInit turns it into a zone number; an empty name
	/// means no zone.
	/// </summary>
	private string m_szNombreZona;
	private TInfoTraje m_Info = new TInfoTraje();

	//--------------------------------------------------------------------------------
	public CComporTrajeGenerico() : base()
	{
	}

	//--------------------------------------------------------------------------------
	public override int Init(CMsb pMsb)
	{
		End();
		BorraVars();

		int iRes = base.Init(pMsb);

		if (iRes == Base.RET_OK)
		{
			String InfoTipoTraje = pMsb.FindKeyedStr("TIPOTRAJE", "TRAJENINGUNO");
			String InfoRango = pMsb.FindKeyedStr("RANGO", "RANGO_NINGUNO");
			String InfoAspecto = pMsb.FindKeyedStr("ASPECTO", "ASPECTO_DEFAULT");

			// Runs after BorraVars has reset the uniform table, so the slot 0 written here is
			// kept.
			CargarIdTipoTraje(pMsb);
			m_Info.TipoTraje = TableTrajes.GetTipoTrajePorString(InfoTipoTraje);
			m_Info.RangoTraje = Ranges.GetRangoPorString(InfoRango);
			m_Info.bEsDeNieve = pMsb.FindKeyedBool("ESDENIEVE", false);
			m_Info.Aspecto = Aspectos.GetTipoAspectoPorNombre(InfoAspecto);
			m_Info.bEsJapones = pMsb.FindKeyedBool("ESJAPONES", false);

			m_szNombreZona = pMsb.FindKeyedStr("ZONAPRESO", "");

			// When SEGASTA is false the wear counter is set to -1, and the wear setup below
			// leaves it untouched in that case.
			if (!pMsb.FindKeyedBool("SEGASTA", true))
				m_Info.iNumRetales = -1;

			// Número de unidades inicial
			m_Info.uNumUnidades = (uint)pMsb.FindKeyedInt("NUMUNIDADES", 1);
			
			// Wear starts at the global per-unit maximum times the unit count as read, before
			// PostInit clamps that count: a maximum of 10 with 3 units gives 30.
			m_Info.iNumRetalesInicial = Globals.g_pParametrosGlobales.GetPorIndice_Int_MAXRETALESUNIFORME;
			if (pMsb.FindKeyedBool("SEGASTA", true))
				m_Info.iNumRetales = m_Info.iNumRetalesInicial * (int)m_Info.uNumUnidades;	
		}

		return iRes;
	}

	//--------------------------------------------------------------------------------
	public override void PostInit()
	{
		// With an empty name, iZonaInvisiblePreso keeps the -1 set by BorraVars.
		if (m_szNombreZona.Length > 0)
			m_Info.iZonaInvisiblePreso = Globals.g_pMundo.GetIntendencia().GetZonas().GetNumZona(m_szNombreZona, true);

		// El traje genérico contiene más trajes por defecto
		if (m_Info.uNumUnidades > TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_TRAJEGENERICO))
			m_Info.uNumUnidades = TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_TRAJEGENERICO);

		// uNumUnidades is unsigned, so this only catches 0; a negative NUMUNIDADES wraps to a
		// large value, which the clamp above cuts down instead.
		if (m_Info.uNumUnidades <= 0)
			m_Info.uNumUnidades = 1;

		// Slot 0 already holds the first unit, so 3 units make two MeteUniforme calls with that
		// same type.
		for (uint i = 1; i < m_Info.uNumUnidades; i++)
		{
			m_Info.MeteUniforme(m_Info.m_aTablaTiposTrajes[0]);
		}
	}

	//--------------------------------------------------------------------------------
	public override void End()
	{
		// Base teardown happens only when initialised, but BorraVars always runs, so even a failed
		// Init leaves the defaults in place.
		if (IsOk())
		{
			LiberaVars();

			base.End();
		}
		BorraVars();
	}

	//--------------------------------------------------------------------------------
	public override void RecibeMensaje(int iMensaje, object objParam)
	{
	}

	//--------------------------------------------------------------------------------
	public override int Attach(CBicho pBicho)
	{
		int iRes = base.Attach(pBicho);

		if (iRes == Base.RET_OK)
		{
			// Registers m_Info as the entity's type data and sets the generic pickable flag; the
			// back pointer lets the info reach its entity.
			m_pBicho.SetTipoBicho(TipoBicho.TPB_TRAJEGENERICO, m_Info);
			m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_GENERICO);
			m_Info.m_pBicho = pBicho;
		}

		return iRes;
	}

	//--------------------------------------------------------------------------------
	public override void Detach()
	{
		m_pBicho = null;
	}

	//--------------------------------------------------------------------------------
	public void BorraVars()
	{
		m_Info.TipoTraje = TTipoTraje.NINGUNTRAJE;
		m_Info.RangoTraje = 0;
		m_Info.bEsDeNieve = false;
		m_Info.iZonaInvisiblePreso = -1;
		m_Info.iNumRetales = -1;
		m_Info.iNumRetalesInicial = -1;
		m_Info.uNumUnidades = 1;
		m_Info.Aspecto = TipoAspecto.ASPECTO_DEFAULT;
		m_Info.IniTabUniformes();
	}

	//--------------------------------------------------------------------------------
	public void LiberaVars()
	{
	}

	//--------------------------------------------------------------------------------
	public override bool GetFraseNumeritoEnCuad(ref string pszNum, int iLongSz)
	{
		bool bHayInfo = false;

		// Text is produced only for uniforms whose wear is tracked, where -1 marks wear as off.
		// Integer division: 2 units, a maximum of 5, an initial 10 and 15 left give "2/5
		// 150".
		if (m_Info.TipoTraje == TTipoTraje.UNIFORME && m_Info.iNumRetales != -1)
		{
			pszNum = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:D}/{1:D}      {2:D}", m_Info.uNumUnidades, TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_TRAJEGENERICO), (m_Info.iNumRetales * 100) / m_Info.iNumRetalesInicial);
			bHayInfo = true;
		}

		return bHayInfo;
	}

	//--------------------------------------------------------------------------------
	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			// Resetting first means the state starts from defaults before the loaded values
			// overwrite it.
			BorraVars();
		}

		base.Serialise(_pRW);

		if (IsOk())
		{
			m_Info.Serialise(_pRW);
			if (_pRW.IsReading())
			{
				// Re-registering after a load makes the entity's type data point at the restored
				// info.
				m_pBicho.SetTipoBicho(TipoBicho.TPB_TRAJEGENERICO, m_Info);
			}
		}

		// Returns 0 whatever base.Serialise returned.
		return 0;
	}

	//--------------------------------------------------------------------------------
	private void CargarIdTipoTraje(CMsb pMsb)
	{
		string ElTipoUniforme = pMsb.FindKeyedStr("TIPOUNIFORME", "");

		// TIPOUNIFORME defaults to empty; PostInit copies this slot-0 id for the extra units.
		m_Info.m_aTablaTiposTrajes[0] = TTiposUniformeClass.GetIdTipoUniformePorNombreMacro(ElTipoUniforme);
	}
	//--------------------
}
